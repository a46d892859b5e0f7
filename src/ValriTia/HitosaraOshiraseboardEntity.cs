/*
 * Holds one shop template as a data contract and implements ITemplate, as HotpepperMessageEntity
 * and SaishinEntity do, so all three can be handled through one interface. Several serialized
 * names are shorter than their properties; for example, title binds to HitosaraOshiraseboardTitle
 * and pr binds to HitosaraOshiraseboardPr.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class HitosaraOshiraseboardEntity : ITemplate
    {
        [DataMember(Name = "shop_id")]
        public Int64 ShopID { get; set; }

        [DataMember(Name = "sub_content_id")]
        public string SubContentID { get; set; }

        [DataMember(Name = "template_id")]
        public Int32 TemplateID { get; set; }

        [DataMember(Name = "template_name")]
        public string TemplateName { get; set; }

        [DataMember(Name = "title")]
        public string HitosaraOshiraseboardTitle { get; set; }

        [DataMember(Name = "pr")]
        public string HitosaraOshiraseboardPr { get; set; }

        [DataMember(Name = "link_url")]
        public string HitosaraOshiraseboardLinkUrl { get; set; }

        /// <summary>
        /// The period flag is a string rather than a bool, so the code that reads it decides which
        /// value means "on". DaySpan and the start and end dates are stored independently, and
        /// nothing here keeps them consistent.
        /// </summary>
        [DataMember(Name = "kikan_shitei_flg")]
        public string HitosaraOshiraseboardKikanShiteiFlg { get; set; }

        [DataMember(Name = "dayspan")]
        public Int32 HitosaraOshiraseboardDaySpan { get; set; }

        [DataMember(Name = "start_date")]
        public DateTime HitosaraOshiraseboardStartDate { get; set; }

        [DataMember(Name = "end_date")]
        public DateTime HitosaraOshiraseboardEndDate { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
