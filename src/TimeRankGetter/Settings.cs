using System;

namespace TimeRankGetter
{
    /// <summary>
    /// 設定情報（settings.xmlに保存する）
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// サーバID
        /// </summary>
        public string ServerID { get; set; } = "";

        /// <summary>
        /// 設定が完了しているか
        /// </summary>
        public bool SettingOK()
        {
            return !String.IsNullOrEmpty(ServerID);
        }
    }
}
