/*
 * Defines the application's folder, file and tag-name constants under the user's documents folder,
 * and loads and saves the Settings object as XML at SettingSavePath. Loading returns a fresh
 * Settings when the file is missing or cannot be deserialized. Saving makes sure the base folder
 * exists, serializes to a ".tmp" side file, then replaces the old settings file with it. Both
 * methods log exceptions instead of throwing them to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using ValriTia;

namespace TimeRankGetter
{
    public static class Define
    {
        /// <summary>
        /// Every other path is built from this one, and static field initializers run in textual
        /// order, so fields that use an earlier field must stay below it.
        /// </summary>
        public static string BelmeNiaFolderPath = CommonDefine.MyDocumentPath + @"\BenleeTimeRank";
        public static string TimeRankFolderPath = BelmeNiaFolderPath + @"\TimeRankData";
        public static string LogFolderPath = BelmeNiaFolderPath + @"\Log";
        public static string VersionFolderPath = BelmeNiaFolderPath + @"\Version";
        public static string ShopIdListPath = BelmeNiaFolderPath + @"\ShopIdList";

        /// <summary>
        /// Lists the parent folder ahead of its subfolders.
        /// </summary>
        public static List<string> DirList = new List<string> {BelmeNiaFolderPath, TimeRankFolderPath, LogFolderPath, VersionFolderPath, ShopIdListPath};

        public static string SettingSavePath = BelmeNiaFolderPath + @"\settings.xml";

        public static string LogFileNameBase = "log.xml";
        public static string LogSavePath = LogFolderPath + @"\" + LogFileNameBase;

        public static string VersionFileName = "version.xml";
        public static string VersionSavePath = VersionFolderPath + @"\" + VersionFileName;

        public static string UpScheduleFileName = "upschedule.xml";
        public static string UpScheduleSavePath = VersionFolderPath + @"\" + UpScheduleFileName;

        public static string ApplicationFileName = "TimeRankGetter.exe";

        public static int Generation = 4;

        public static int MaxLogNum = 100;

        public static string LogKindError = "Error";
        public static string LogKindInfo = "Info";

        public static string CounterTn = "counter";
        public static string ListTn = "list";
        public static string UptimeTn = "uptime";
        public static string UptimeSpTn = "uptimesp";
        public static string StateTn = "state";
        public static string ReferListTn = "referlist";
        public static int UpdateInterval = 4;
    }
    public class SettingsFileAccess
    {

        public static Settings GetSettingsFromXml()
        {
            // Callers get this default instance when the file is absent.
            Settings settings = new Settings();
            if (File.Exists(Define.SettingSavePath))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                try
                {
                    using (FileStream writer = new FileStream(Define.SettingSavePath, FileMode.Open))
                    {
                        // If Deserialize throws, the assignment never happens, so the default
                        // instance from above is returned.
                        settings = (Settings)serializer.Deserialize(writer);
                    }
                }
                catch(Exception ex)
                {
                    ValriTia.Log.Output(Define.LogKindError, "設定ファイル読み出し失敗", ex.ToString(), false);
                }
            }
            return settings;
        }

        public static void SetSettingsToXml(Settings prmSettings)
        {
            // FileStream with FileMode.Create throws when the target folder does not exist, so the
            // folder is created first.
            if (!Directory.Exists(Define.BelmeNiaFolderPath))
            {
                Directory.CreateDirectory(Define.BelmeNiaFolderPath);
            }
            try
            {
                //一時ファイルに書き終えてから元の設定ファイルと差し替える
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                using (FileStream writer = new FileStream(Define.SettingSavePath + ".tmp", FileMode.Create))
                {
                    serializer.Serialize(writer, prmSettings);
                }
                // File.Move throws if the destination already exists, so the old settings file is
                // removed before the rename.
                ValriTia.FileAccess.DeleteFileSync(Define.SettingSavePath);
                File.Move(Define.SettingSavePath + ".tmp", Define.SettingSavePath);
            }
            catch (Exception ex)
            {
                // Failures in any step are logged and swallowed, so callers get no signal that
                // saving failed.
                ValriTia.Log.Output(Define.LogKindError, "設定ファイル書き込み失敗", ex.ToString(), false);
            }
        }
    }
}
