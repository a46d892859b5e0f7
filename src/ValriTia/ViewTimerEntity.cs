using System.Runtime.Serialization;

namespace ValriTia
{
    /// <summary>
    /// 実行時刻
    /// </summary>
    [DataContract]
    public class ViewTimerEntity
    {
        /// <summary>
        /// 店舗ID
        /// </summary>
        [DataMember(Name = "shop_id")]
        public long ShopID { get; set; }
        /// <summary>
        /// 時間
        /// </summary>
        [DataMember(Name = "time")]
        public string Time { get; set; }
        /// <summary>
        /// コンテンツID
        /// </summary>
        [DataMember(Name = "content_id")]
        public string ContentID { get; set; }
        /// <summary>
        /// サブコンテンツID
        /// </summary>
        [DataMember(Name = "sub_content_id")]
        public string SubContentID { get; set; }
        /// <summary>
        /// テンプレートID
        /// </summary>
        [DataMember(Name = "template_id")]
        public int TemplateID { get; set; }
        /// <summary>
        /// 店舗名
        /// </summary>
        [DataMember(Name = "shop_name")]
        public string ShopName { get; set; }
        /// <summary>
        /// ログインID
        /// </summary>
        [DataMember(Name = "login_id")]
        public string LoginID { get; set; }
        /// <summary>
        /// ログインパスワード
        /// </summary>
        [DataMember(Name = "login_password")]
        public string LoginPassword { get; set; }
        /// <summary>
        /// TABELOGログインID
        /// </summary>
        [DataMember(Name = "login_id_tabelog")]
        public string LoginIDTabelog { get; set; }
        /// <summary>
        /// TABELOGログインパスワード
        /// </summary>
        [DataMember(Name = "login_password_tabelog")]
        public string LoginPasswordTabelog { get; set; }
        /// <summary>
        /// HOTPEPPERログインID
        /// </summary>
        [DataMember(Name = "login_id_hotpepper")]
        public string LoginIDHotpepper { get; set; }
        /// <summary>
        /// HOTPEPPERログインパスワード
        /// </summary>
        [DataMember(Name = "login_password_hotpepper")]
        public string LoginPasswordHotpepper { get; set; }
        /// <summary>
        /// HITOSARAログインID
        /// </summary>
        [DataMember(Name = "login_id_hitosara")]
        public string LoginIDHitosara { get; set; }
        /// <summary>
        /// HITOSARAログインパスワード
        /// </summary>
        [DataMember(Name = "login_password_hitosara")]
        public string LoginPasswordHitosara { get; set; }
        /// <summary>
        /// サーバＩＤ
        /// </summary>
        [DataMember(Name = "server_id")]
        public int ServerID { get; set; }
        /// <summary>
        /// 空席状況ID
        /// </summary>
        [DataMember(Name = "kuuseki_id")]
        public string KuusekiId { get; set; }
        /// <summary>
        /// 曜日マスタ
        /// </summary>
        [DataMember(Name = "youbi_id")]
        public string YoubiID { get; set; }
    }
}
