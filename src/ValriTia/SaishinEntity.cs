/*
 * Holds one shop template as a data contract and implements ITemplate like the other template
 * records. It carries a main image reference, a genre ID, PR text, and a start date and an end
 * date, each paired with a string flag.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class SaishinEntity : ITemplate
    {
        [DataMember(Name = "shop_id")]
        public Int64 ShopID { get; set; }

        [DataMember(Name = "sub_content_id")]
        public string SubContentID { get; set; }

        [DataMember(Name = "template_id")]
        public Int32 TemplateID { get; set; }

        [DataMember(Name = "template_name")]
        public string TemplateName { get; set; }

        [DataMember(Name = "main_image")]
        public string MainImage { get; set; }

        [DataMember(Name = "genre_id")]
        public string GenreID { get; set; }

        [DataMember(Name = "pr")]
        public string PR { get; set; }

        /// <summary>
        /// StartFlg and EndFlg sit beside their dates, so a date alone does not show whether it
        /// applies; the flag must be read with it. An unset date is DateTime.MinValue.
        /// </summary>
        [DataMember(Name = "start_flg")]
        public string StartFlg { get; set; }

        [DataMember(Name = "start_date")]
        public DateTime StartDate { get; set; }

        [DataMember(Name = "end_flg")]
        public string EndFlg { get; set; }

        [DataMember(Name = "end_date")]
        public DateTime EndDate { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
