using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    /// <summary>
    /// トピックス
    /// </summary>
    [DataContract]
    public class TopicsEntity : ITemplate
    {
        #region 列

        /// <summary>
        /// 店舗ID
        /// </summary>
        [DataMember(Name = "shop_id")]
        public long ShopID { get; set; }
        /// <summary>
        /// サブコンテンツID
        /// トピックスID
        /// </summary>
        [DataMember(Name = "sub_content_id")]
        public string SubContentID { get; set; }
        /// <summary>
        /// テンプレートID
        /// TEMPLATE_TOPICS_001
        /// TEMPLATE_TOPICS_002
        /// </summary>
        [DataMember(Name = "template_id")]
        public int TemplateID { get; set; }
        /// <summary>
        /// テンプレート名
        /// "トピックス１"
        /// "トピックス２"
        /// </summary>
        [DataMember(Name = "template_name")]
        public string TemplateName { get; set; }
        /// <summary>
        /// トピックス文章
        /// </summary>
        [DataMember(Name = "topics")]
        public string TopicsContent { get; set; }
        /// <summary>
        /// 期間ID
        /// </summary>
        [DataMember(Name = "term_id")]
        public string TermID { get; set; }
        /// <summary>
        /// 登録日
        /// </summary>
        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }
        /// <summary>
        /// 更新日
        /// </summary>
        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
        #endregion
    }
}
