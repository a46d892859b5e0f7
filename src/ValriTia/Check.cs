/*
 * Provides static string checks: whether an ID counts as usable, judged by its password's form and
 * by whether it is a dairiten ID; loose and exact text comparison; and mail address parsing.
 * IsValidId combines the same password tests as IsFreezeOrDelete with IsDairitenId, which reads
 * the shared list CommonDefine.DairitenIdList. The comparison methods first strip half-width and
 * full-width spaces and then try Strings.StrConv conversions to Katakana, Narrow and Lowercase.
 * ConvertToCompareStr chains all three into one key for IsPerfectMatch, while IsMatch and
 * MatchString try each conversion separately and MatchString maps the hit back onto the original
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;

namespace ValriTia
{
    /// <summary>
    /// チェッククラス
    /// </summary>
    public class Check
    {
        #region メソッド

        /// <summary>
        /// IDが有効であるかどうか判断する(pass必須)
        /// </summary>
        /// <param name="prmId">id</param>
        /// <param name="prmPass">pass</param>
        /// <returns></returns>
        /// <remarks>
        /// 親ID除外追加
        /// </remarks>
        public static bool IsValidId(string prmId, string prmPass)
        {
            // Starts true, and every later test can only clear it, so the order of the checks does
            // not change the result.
            bool blnResult = true;
            // An empty password makes the ID invalid; a null password is not handled here and
            // throws at the StartsWith call below.
            if (prmPass == "")
            {
                blnResult = false;
            }
            // A leading "!" or "@" is treated like an empty password; IsFreezeOrDelete tests these
            // same three cases with the result inverted.
            if (prmPass.StartsWith("!"))
            {
                blnResult = false;
            }
            if (prmPass.StartsWith("@"))
            {
                blnResult = false;
            }
            // Any ID that IsDairitenId accepts is rejected, including every ID without "BID"; for
            // example "BID123" that is not in the list passes this step, while "X1" fails it.
            if (Check.IsDairitenId(prmId))
            {
                blnResult = false;
            }
            return blnResult;
        }

        /// <summary>
        /// IDが凍結または非表示であるかどうか判断する(pass必須)
        /// </summary>
        /// <param name="prmPass"></param>
        /// <returns></returns>
        public static bool IsFreezeOrDelete(string prmPass)
        {

            // Returns true when the password is empty or starts with "!" or "@", and false
            // otherwise.
            bool blnResult = false;
            if (prmPass == "")
            {
                blnResult = true;
            }
            if (prmPass.StartsWith("!"))
            {
                blnResult = true;
            }
            if (prmPass.StartsWith("@"))
            {
                blnResult = true;
            }
            return blnResult;
        }

        /// <summary>
        /// リードの代理店IDかどうか判定する
        /// </summary>
        /// <param name="prmId">id</param>
        /// <returns></returns>
        public static bool IsDairitenId(string prmId)
        {
            bool blnResult = false;
            List<string> listDairitenId = CommonDefine.DairitenIdList;

            // The ordinal Contains test means an ID without "BID" anywhere counts as a dairiten ID
            // without consulting the list; only IDs containing "BID" are looked up, by exact
            // string equality.
            if (!prmId.Contains("BID"))
            {
                blnResult = true;
            }
            else
            {
                if (listDairitenId.Contains(prmId))
                {
                    blnResult = true;
                }
            }
            return blnResult;
        }

        /// <summary>
        /// 2つの文字列が一致するかどうか判断する
        /// </summary>
        /// <param name="prmTextA">比較対象文字列</param>
        /// <param name="prmTextB">比較文字列</param>
        /// <returns></returns>
        public static bool IsMatch(string prmTextA, string prmTextB)
        {
            bool blnResult = false;

            prmTextA = prmTextA.Replace(" ", "").Replace("　", "").Trim();
            prmTextB = prmTextB.Replace(" ", "").Replace("　", "").Trim();

            // After stripping, an empty string on either side never matches, not even another
            // empty string.
            if (prmTextA != "" && prmTextB != "")
            {
                // Each branch tests whether B occurs inside A, not whether they are equal, and the
                // later conversions are tried only when the earlier searches fail; for example, A
                // "ヤマダタロウ" and B "やまだ" fail the plain search but match once both are converted to
                // Katakana.
                if (prmTextA.IndexOf(prmTextB) >= 0)
                {
                    blnResult = true;
                }
                else if (Strings.StrConv(prmTextA, VbStrConv.Katakana).IndexOf(Strings.StrConv(prmTextB, VbStrConv.Katakana)) >= 0)
                {
                    blnResult = true;
                }
                else if (Strings.StrConv(prmTextA, VbStrConv.Narrow).IndexOf(Strings.StrConv(prmTextB, VbStrConv.Narrow)) >= 0)
                {
                    blnResult = true;
                }
                else if (Strings.StrConv(prmTextA, VbStrConv.Lowercase).IndexOf(Strings.StrConv(prmTextB, VbStrConv.Lowercase)) >= 0)
                {
                    blnResult = true;
                }
            }

            return blnResult;
        }

        /// <summary>
        /// 2つの文字列が完全に一致するかどうか判断する
        /// </summary>
        /// <param name="prmTextA">比較対象文字列</param>
        /// <param name="prmTextB">比較文字列</param>
        /// <returns>比較結果</returns>
        /// <remarks></remarks>
        public static bool IsPerfectMatch(string prmTextA, string prmTextB)
        {
            // Two nulls count as equal and a single null never does, so only non-null text reaches
            // ConvertToCompareStr.
            if (prmTextA == null && prmTextB == null)
            {
                return true;
            }
            else if (prmTextA == null || prmTextB == null)
            {
                return false;
            }

            // Both sides go through the same normalisation, so "ＡＢＣ" and "abc" compare equal:
            // Narrow turns the full-width letters half-width and Lowercase folds the case.
            string strA = ConvertToCompareStr(prmTextA);
            string strB = ConvertToCompareStr(prmTextB);

            if (strA == strB)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ユーニコード正規化で比較しやすい文字列に変換する
        /// </summary>
        /// <param name="prmText">変換元文字列</param>
        /// <remarks>
        /// スペース削除、カタカナ統一、半角・全角統一、大文字小文字統一
        /// </remarks>
        public static string ConvertToCompareStr(string prmText)
        {
            string retConvertStr = prmText;
            // Spaces are removed before the conversions, so full-width spaces are gone before
            // Narrow could turn them into half-width ones.
            retConvertStr = retConvertStr.Replace(" ", "").Replace("　", "").Trim();

            // The three conversions always run in this fixed order, so any two strings compared
            // through this method get keys built the same way.
            retConvertStr = Strings.StrConv(retConvertStr, VbStrConv.Katakana); // 全角カタカナ統一
            retConvertStr = Strings.StrConv(retConvertStr, VbStrConv.Narrow);   // 半角・全角統一
            retConvertStr = Strings.StrConv(retConvertStr, VbStrConv.Lowercase);// 全角大文字を半角小文字に変換

            return retConvertStr;
        }

        /// <summary>
        /// 2つの文字列が一致するかどうか判断する
        /// </summary>
        /// <param name="prmTextA">比較対象文字列</param>
        /// <param name="prmTextB">比較文字列</param>
        /// <param name="outMatchKind">一致結果</param>
        /// <returns>完全一致文字列</returns>
        public static string MatchString(string prmTextA, string prmTextB, out CommonDefine.MatchKind outMatchKind)
        {
            // retMatch holds the text cut from the space-stripped A by the last search that
            // succeeded, and intIndex holds its start; each later successful search overwrites
            // both, so a Lowercase hit decides the result.
            string retMatch = "";
            outMatchKind = CommonDefine.MatchKind.NoMatch;

            prmTextA = prmTextA.Replace(" ", "").Replace("　", "").Trim();
            prmTextB = prmTextB.Replace(" ", "").Replace("　", "").Trim();

            int intIndex = 0;
            int intFound = 0;

            if (prmTextA != "" && prmTextB != "")
            {
                // The plain search cuts a span of exactly B's length from A.
                intFound = prmTextA.IndexOf(prmTextB);
                if (intFound >= 0)
                {
                    intIndex = intFound;
                    retMatch = prmTextA.Substring(intIndex, prmTextB.Length);
                }

                // The match is cut from the unconverted A at the converted string's index with B's
                // length, so the returned text is A's original characters rather than the
                // converted ones.
                intFound = Strings.StrConv(prmTextA, VbStrConv.Katakana).IndexOf(Strings.StrConv(prmTextB, VbStrConv.Katakana));
                if (intFound >= 0)
                {
                    intIndex = intFound;
                    retMatch = prmTextA.Substring(intIndex, prmTextB.Length);
                }

                string strNarrowB = Strings.StrConv(prmTextB, VbStrConv.Narrow);
                intFound = Strings.StrConv(prmTextA, VbStrConv.Narrow).IndexOf(strNarrowB);
                if (intFound >= 0)
                {
                    //半角変換で濁点などが1文字増えるため、変換前の文字列での位置と長さに戻す
                    intIndex = 0;
                    // Example: A "ガギ" and B "ギ" narrow to "ｶﾞｷﾞ" and "ｷﾞ", found at 2; this loop
                    // stops at intIndex 1 because "ガ" narrows to two characters, the next loop
                    // stops at intLength 1, and the result is "ギ".
                    while (Strings.StrConv(prmTextA.Substring(0, intIndex), VbStrConv.Narrow).Length < intFound)
                    {
                        intIndex++;
                    }
                    int intLength = 0;
                    // Grows the span from intIndex until its narrowed length reaches the length of
                    // the narrowed B.
                    while (Strings.StrConv(prmTextA.Substring(intIndex, intLength), VbStrConv.Narrow).Length < strNarrowB.Length)
                    {
                        intLength++;
                    }
                    retMatch = prmTextA.Substring(intIndex, intLength);
                }

                // Uses the same index and B's length as the plain search, cut from the unconverted
                // A.
                intFound = Strings.StrConv(prmTextA, VbStrConv.Lowercase).IndexOf(Strings.StrConv(prmTextB, VbStrConv.Lowercase));
                if (intFound >= 0)
                {
                    intIndex = intFound;
                    retMatch = prmTextA.Substring(intIndex, prmTextB.Length);
                }
            }

            // The kind is judged against the stripped A: "港区" found in "東京都港区" ends at A's end and
            // gives BackwardMatch, a match covering all of A gives PerfectMatch, any other match
            // gives PartialMatch, and no match leaves NoMatch.
            if (retMatch != "")
            {
                if (prmTextA.Length == retMatch.Length)
                {
                    outMatchKind = CommonDefine.MatchKind.PerfectMatch;
                }
                else if (prmTextA.Substring(intIndex + retMatch.Length).Length == 0)
                {
                    outMatchKind = CommonDefine.MatchKind.BackwardMatch;
                }
                else
                {
                    outMatchKind = CommonDefine.MatchKind.PartialMatch;
                }
            }

            return retMatch;
        }

        #region リード取得/2次リード送信ツール

        /// <summary>
        /// メールアドレスが正しいかどうか判断する
        /// </summary>
        /// <param name="prmInput">入力文字列</param>
        /// <returns>正しいかどうか判定</returns>
        public static bool IsMailAddress(string prmInput)
        {
            // The result depends only on whether the MailAddress constructor accepts the text; any
            // exception, including the ones thrown for null or empty input, gives false.
            bool blnResult = true;

            try
            {
                System.Net.Mail.MailAddress mailAddress = new System.Net.Mail.MailAddress(prmInput);
            }
            catch
            {
                blnResult = false;
            }

            return blnResult;
        }

        #endregion リード取得/2次リード送信ツール

        #endregion メソッド
    }
}
