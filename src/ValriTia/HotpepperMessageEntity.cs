/*
 * Holds one message text for a shop's sub-content as a data contract. It implements ITemplate with
 * the same shop_id, sub_content_id, template_id and template_name members as the other template
 * records, and the text is serialized under message.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class HotpepperMessageEntity : ITemplate
    {
        [DataMember(Name = "shop_id")]
        public Int64 ShopID { get; set; }

        [DataMember(Name = "sub_content_id")]
        public string SubContentID { get; set; }

        [DataMember(Name = "template_id")]
        public Int32 TemplateID { get; set; }

        [DataMember(Name = "template_name")]
        public string TemplateName { get; set; }

        [DataMember(Name = "message")]
        public string HotpepperMessage { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
