/*
 * Reads and writes an XML-serialized UpSchedule, a version string plus an execution date. Reading
 * retries up to five times, waiting a second after each failed read, and falls back to a default
 * object. Writing deletes the file first, then serializes into a new one.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ValriTia
{
    public class UpSchedule
    {
        public string Version { get; set; }
        public DateTime ExecutionDate { get; set; }
    }

    public static class UpScheduleFileAccess
    {
        /// <summary>
        /// 指定したパスのXMLファイル読み込んで、UpSchedule型にデシリアライズする
        /// </summary>
        public static UpSchedule GetUpScheduleFromXml(string prmPath)
        {
            UpSchedule retUpSchedule = new UpSchedule();

            int retry = 0;
            string errText = "";
            // A missing file uses up an attempt without waiting, so a file that never appears
            // exhausts all five at once. FileShare.ReadWrite lets the read proceed while another
            // process holds the file open for writing.
            for (retry = 0; retry < 5; retry++)
            {
                if (File.Exists(prmPath))
                {                 
                    XmlSerializer deserializer = new XmlSerializer(typeof(UpSchedule));
                    try
                    {
                        using (FileStream sfs = new FileStream(prmPath, FileMode.Open, System.IO.FileAccess.Read , FileShare.ReadWrite))
                        {
                            retUpSchedule = (UpSchedule)deserializer.Deserialize(sfs);
                        }
                        break;
                    }
                    catch(Exception e)
                    {
                        errText = e.ToString();
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            // Reached only when no attempt succeeded; the result then has a null Version and
            // DateTime.MinValue as its date.
            if(retry >= 5)
            {
                Log.Output(Log.LogKindError, "バージョン情報ファイル読み出しエラー", "リトライ回数：" + retry.ToString() +"\n"+ errText, false);
            }

            return retUpSchedule;
        }

        /// <summary>
        /// 指定したパスのXMLファイル書き込む
        /// </summary>
        public static void SetUpScheduleToXml(UpSchedule prmUpSchedule, string prmPath)
        {
            // Deleting first matters because OpenOrCreate does not truncate, so a shorter XML
            // would keep the old file's trailing bytes; the delete can throw outside the try.
            FileAccess.DeleteFileSync(prmPath);

            XmlSerializer deserializer = new XmlSerializer(typeof(UpSchedule));
            try
            {
                using (FileStream fsw = new FileStream(prmPath, FileMode.OpenOrCreate))
                {
                    deserializer.Serialize(fsw, prmUpSchedule);
                }
            }
            catch(Exception e)
            {
                Log.Output(Log.LogKindError, "バージョン情報ファイル書き込みエラー", e.ToString(), false);
            }
        }      
    }
}
