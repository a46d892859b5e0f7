/*
 * Reads and writes a list of LogData entries as one XML document with XmlSerializer. A missing
 * file reads as an empty list, and a write replaces the file entirely.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ValriTia
{
    public class LogData
    {
        public DateTime Date { get; set; }
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
    }

    public static class LogFileAccess
    {
        /// <summary>
        /// 指定したパスのXMLファイル読み込んで、LogData型のリストにデシリアライズする
        /// </summary>
        public static List<LogData> GetLogFromXml(string prmPath)
        {
            List<LogData> retList = new List<LogData>();
            if (File.Exists(prmPath))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(List<LogData>));
                // FileShare.ReadWrite lets the read succeed while another handle still has the
                // file open for writing.
                using (FileStream sfs = new FileStream(prmPath, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                {
                    retList = (List<LogData>)deserializer.Deserialize(sfs);
                }
            }
            return retList;
        }

        /// <summary>
        /// 指定したパスのXMLファイル書き込む
        /// </summary>
        public static void SetLogToXml(List<LogData> prmList, string prmPath)
        {
            // Deleting first matters because OpenOrCreate does not truncate. Without it, a shorter
            // new document would leave old bytes after its end.
            FileAccess.DeleteFileSync(prmPath);

            XmlSerializer serializer = new XmlSerializer(typeof(List<LogData>));
            using (FileStream fsw = new FileStream(prmPath, FileMode.OpenOrCreate))
            {
                serializer.Serialize(fsw, prmList);
            }
        }
    }
}
