/*
 * Holds shared static values: a marker date for "unset", the server's zero-date text, paths built
 * from the user's documents folder at type initialization, a string list, preview settings and a
 * match-kind enum. None of the fields is readonly, so an assignment anywhere changes the value for
 * every later reader.
 */
using System;
using System.Collections.Generic;

namespace ValriTia
{
    /// <summary>
    /// 共通定義クラス
    /// </summary>
    public static class CommonDefine
    {
        /// <summary>
        /// 日付未設定を表す日付（JSONではnullとして扱う）
        /// </summary>
        public static DateTime NullDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// サーバ側の日付未設定文字列
        /// </summary>
        public static string LowDateStr = "0000-00-00 00:00:00";

        /// <summary>
        /// マイドキュメントのパス
        /// </summary>
        public static string MyDocumentPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        /// <summary>
        /// 代理店IDリストのテキストファイルのパス
        /// </summary>
        public static string DairitenIdListFilePath = MyDocumentPath + @"\dairitenIdList.txt";

        /// <summary>
        /// 代理店IDリスト
        /// </summary>
        public static List<string> DairitenIdList = new List<string>();

        /// <summary>
        /// プレビューの列数
        /// </summary>
        public static int ColumnNum = 40;

        /// <summary>
        /// プレビューの表示間隔[分]
        /// </summary>
        public static int Interval1 = 1;
        /// <summary>
        /// Together with Interval1 these give five preview steps in ascending minutes: 1, 5, 10,
        /// 30, 60.
        /// </summary>
        public static int Interval2 = 5;
        public static int Interval3 = 10;
        public static int Interval4 = 30;
        public static int Interval5 = 60;

        /// <summary>
        /// 文字列の一致種別
        /// </summary>
        public enum MatchKind
        {
            /// <summary>
            /// NoMatch is the first member, so a default MatchKind (zero) reads as NoMatch.
            /// </summary>
            NoMatch,
            PerfectMatch,
            BackwardMatch,
            PartialMatch
        }
    }
}
