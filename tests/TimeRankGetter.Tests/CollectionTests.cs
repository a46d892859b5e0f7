/*
 * Runs the form's collection step for one theme against ranking pages served at a fixed local
 * address, then checks the form's count dictionaries, the saved shop id list and the log queue.
 * Calls on one form share its state, so later calls see what earlier ones left.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ValriTia;
using Xunit;

namespace TimeRankGetter.Tests
{
    [Collection("Program")]
    public class CollectionTests
    {
        const string Pages = "http://127.0.0.1:8082/";

        /// <summary>
        /// Returns the theme's entries after one pass, or an empty list when that pass stored none.
        /// </summary>
        static List<TimeRankEntity> Slot(FrmMain main, long themeId, string page)
        {
            TestEnv.Call(main, "GetUpTime", themeId, Pages + page);
            var ranks = (Dictionary<long, List<TimeRankEntity>>)TestEnv.Field(main, "timeRankDic");
            return ranks.ContainsKey(themeId) ? ranks[themeId] : new List<TimeRankEntity>();
        }

        static string ShopIdListPath(long themeId)
        {
            return Define.ShopIdListPath + "\\" + themeId + ".json";
        }

        [Fact]
        public void SlotReadsCountsAndOrderFromEveryPageAndMarksRisenShops()
        {
            using (FrmMain main = new FrmMain())
            {
                List<TimeRankEntity> first = Slot(main, 801, "theme1.html");

                // theme1.html gives a count of 4 in total and 2 in the special slots, while six
                // ids are saved.
                Assert.Equal(4, ((Dictionary<long, int>)TestEnv.Field(main, "shopNumDic"))[801]);
                Assert.Equal(2, ((Dictionary<long, int>)TestEnv.Field(main, "shopNumSpDic"))[801]);
                Assert.Equal(new[] { "a1", "a2", "a3", "a4", "a5", "a6" },
                    JsonConvert.DeserializeObject<List<string>>(ValriTia.FileAccess.ReadFile(ShopIdListPath(801))));
                // every shop is new: the first two of page 1 are in the special slots
                Assert.Equal(new[] { "2", "2", "1", "1", "1", "1" }, first.Select(r => r.ThemeType));

                // the same order again: nobody rose
                Assert.Equal(6, Slot(main, 801, "theme1.html").Count);

                // a4 stood below a5 last time: now it has risen past it
                ValriTia.FileAccess.WriteTextFile(ShopIdListPath(801), "[\"a1\",\"a2\",\"a3\",\"a5\",\"a4\",\"a6\"]");
                // Once a5 is saved ahead of a4, the pass yields seven entries, one more than the
                // unchanged order gave, and the extra last one has type "1".
                List<TimeRankEntity> after = Slot(main, 801, "theme1.html");
                Assert.Equal(7, after.Count);
                Assert.Equal("1", after.Last().ThemeType);
            }
        }

        [Fact]
        public void PagesWithoutShopsAreLoggedAndMissingPagesCountErrors()
        {
            using (FrmMain main = new FrmMain())
            {
                // A page without a count, a page without shops, and a missing page fetched twice.
                Slot(main, 802, "nocount.html");
                Slot(main, 803, "notfound.html");
                Slot(main, 804, "missing.html");
                Slot(main, 804, "missing.html");

                List<string> titles = Log.LogQueue.ToArray().OfType<LogData>().Select(l => l.Title).ToList();
                Assert.Contains(titles, t => t.StartsWith("[802]") && t.EndsWith("件数取得に失敗"));
                Assert.Contains(titles, t => t.StartsWith("[803]") && t.EndsWith("対象店舗がありませんでした"));
                // The page without a count is logged but not counted as an error; each failed
                // fetch of the missing page adds one.
                var errors = (Dictionary<long, int>)TestEnv.Field(main, "errorCountDic");
                Assert.False(errors.ContainsKey(802));
                Assert.Equal(2, errors[804]);
            }
        }
    }
}
