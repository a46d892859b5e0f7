/*
 * Exercises three static helpers with fixed inputs. Check.IsValidId accepts or rejects an id
 * together with a second string. Check.MatchString returns the matched part of the original text
 * along with the kind of match. CryptString encrypts text and decrypts it back. The IsValidId test
 * adds an entry to the shared CommonDefine.DairitenIdList, and that entry stays in the list
 * afterwards.
 */
using ValriTia;
using Xunit;

namespace TimeRankGetter.Tests
{
    public class RuleTests
    {
        [Fact]
        public void IsValidIdRejectsEmptyFrozenHiddenAndDairitenIds()
        {
            // BID777 has to be in the list before the checks run, so that it fails with the same
            // second argument that lets BID100 pass.
            CommonDefine.DairitenIdList.Add("BID777");

            Assert.True(Check.IsValidId("BID100", "pass"));
            Assert.False(Check.IsValidId("BID100", ""));
            Assert.False(Check.IsValidId("BID100", "!pass"));
            Assert.False(Check.IsValidId("BID100", "@pass"));
            Assert.False(Check.IsValidId("BID777", "pass"));
            Assert.False(Check.IsValidId("X100", "pass"));
        }

        [Fact]
        public void MatchStringTakesTheMatchFromTheOriginalText()
        {
            CommonDefine.MatchKind kind;
            // found only as katakana: the kind is from where it was found
            Assert.Equal("はなまる", Check.MatchString("ラーメンはなまる", "ハナマル", out kind));
            Assert.Equal(CommonDefine.MatchKind.BackwardMatch, kind);
            // found only when narrowed, after voiced katakana that narrowing turns into two characters
            Assert.Equal("ＢＡＲ", Check.MatchString("ダイニングＢＡＲ渋谷", "BAR", out kind));
            Assert.Equal(CommonDefine.MatchKind.PartialMatch, kind);
        }

        [Fact]
        public void CryptStringRoundTrips()
        {
            // The JSON holds non-ASCII text, so the round trip covers more than plain ASCII.
            string text = "[{\"json\":{\"theme_id\":\"12\",\"name\":\"宴会\"}}]";
            string encrypted = CryptString.EncryptString(text);

            Assert.NotEqual(text, encrypted);
            Assert.Equal(text, CryptString.DecryptString(encrypted));
        }
    }
}
