/*
 * Same retrying read and delete-then-write pattern, for an XML-serialized Version holding one
 * FileVersion string; after a failed read the returned default has a null FileVersion.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ValriTia
{
    /// <summary>
    /// Inside ValriTia this name is found before System.Version, so every Version below means this
    /// class.
    /// </summary>
    public class Version
    {
        public string FileVersion { get; set; }
    }

    public static class VersionFileAccess
    {
        /// <summary>
        /// 指定したパスのXMLファイル読み込んで、Version型にデシリアライズする
        /// </summary>
        public static Version GetVersionFromXml(string prmPath)
        {
            Version retVersion = new Version();

            int retry = 0;
            string errText = "";
            for (retry = 0; retry < 5; retry++)
            {
                if (File.Exists(prmPath))
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(Version));
                    try
                    {
                        using (FileStream sfs = new FileStream(prmPath, FileMode.Open, System.IO.FileAccess.Read , FileShare.ReadWrite))
                        {
                            retVersion = (Version)deserializer.Deserialize(sfs);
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

            // Logs whenever any attempt failed, even if a later one succeeded: a success on the
            // third attempt logs 2 with the last error, and a file missing throughout logs 5 with
            // empty text.
            if(retry > 0)
            {
                Log.Output(Log.LogKindError, "バージョンファイル読み出しエラー", "リトライ回数：" + retry.ToString() +"\n"+ errText, false);
            }
            return retVersion;
        }

        /// <summary>
        /// 指定したパスのXMLファイル書き込む
        /// </summary>
        public static void SetVersionToXml(Version prmVersion, string prmPath)
        {
            // Deleting first matters because OpenOrCreate does not truncate, so a shorter XML
            // would keep the old file's trailing bytes; the delete can throw outside the try.
            FileAccess.DeleteFileSync(prmPath);

            XmlSerializer deserializer = new XmlSerializer(typeof(Version));
            try
            {
                using (FileStream fsw = new FileStream(prmPath, FileMode.OpenOrCreate))
                {
                    deserializer.Serialize(fsw, prmVersion);
                }
            }
            catch(Exception e)
            {
                Log.Output(Log.LogKindError, "バージョンファイル書き込みエラー", e.ToString(), false);
            }
        }
    }
}
