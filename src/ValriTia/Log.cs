/*
 * Collects log entries in a synchronized queue and keeps the saved log as numbered XML files, one
 * per generation. Output only stamps an entry with the local time and enqueues it, so callers do
 * no file work. LogLotate counts the entries in the newest file and, once there are more than
 * MaxLogNum, shifts every file up one number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ValriTia
{
    /// <summary>
    /// ログ出力クラス（出力したログはキューに溜め、ログ書込みスレッドがファイルに保存する）
    /// </summary>
    public static class Log
    {
        public static string LogKindError = "Error";
        public static string LogKindInfo = "Info";

        /// <summary>
        /// 保存する世代数
        /// </summary>
        public static int Generation = 4;

        /// <summary>
        /// 1ファイルに保存するログの最大件数
        /// </summary>
        public static int MaxLogNum = 100;

        /// <summary>
        /// 書込み待ちのログ（LogData）のキュー
        /// </summary>
        public static Queue LogQueue = Queue.Synchronized(new Queue());

        /// <summary>
        /// 世代別の保存済みログ
        /// </summary>
        public static List<List<LogData>> WholeLogList = new List<List<LogData>>();

        public static void Output(string prmKind, string prmTitle, string prmDetail)
        {
            Output(prmKind, prmTitle, prmDetail, false);
        }

        public static void Output(string prmKind, string prmTitle, string prmDetail, bool prmFlag)
        {
            LogData logData = new LogData();
            logData.Date = DateTime.Now;
            logData.Kind = prmKind;
            logData.Title = prmTitle;
            logData.Detail = prmDetail;
            LogQueue.Enqueue(logData);
        }

        /// <summary>
        /// 最新のログファイルが規定件数を超えていれば、世代をずらす（最も古いファイルは上書き）
        /// </summary>
        /// <param name="prmPath">ログファイルの基本パス（log.xml）</param>
        public static void LogLotate(string prmPath)
        {
            // For a base path log.xml the newest generation is log0.xml.
            string latestPath = prmPath.Replace(".xml", "0.xml");
            // With MaxLogNum at 100, a file of 100 entries stays where it is; the 101st entry
            // triggers the shift.
            if (LogFileAccess.GetLogFromXml(latestPath).Count <= MaxLogNum)
            {
                return;
            }
            // Runs from the top down so each target is freed before it is filled. With Generation
            // 4, log2 moves to log3, log1 to log2 and log0 to log1, and the old log3 is deleted.
            for (int idx = Generation - 1; idx > 0; idx--)
            {
                string srcPath = prmPath.Replace(".xml", (idx - 1) + ".xml");
                string dstPath = prmPath.Replace(".xml", idx + ".xml");
                if (File.Exists(srcPath))
                {
                    FileAccess.DeleteFileSync(dstPath);
                    File.Move(srcPath, dstPath);
                }
            }
        }
    }
}
