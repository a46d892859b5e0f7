/*
 * Records an error code raised for a shop's sub-content and template as a data contract. It uses
 * the same 64-bit shop_id, string sub_content_id and 32-bit template_id members that the template
 * records carry, and both dates are DateTime.MinValue when unset.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class ErrorEntity
    {
        [DataMember(Name = "shop_id")]
        public Int64 ShopID { get; set; }

        [DataMember(Name = "sub_content_id")]
        public string SubContentID { get; set; }

        [DataMember(Name = "template_id")]
        public Int32 TemplateID { get; set; }

        [DataMember(Name = "error_code")]
        public string ErrorCode { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
