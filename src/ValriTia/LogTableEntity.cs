/*
 * Holds one log row as a data contract, tying free-form text to a customer by belmenia_id, a 64-bit
 * shop ID and a content ID. Nothing here limits the length or format of LogText.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class LogTableEntity
    {
        [DataMember(Name = "belmenia_id")]
        public string BelmeniaID { get; set; }

        [DataMember(Name = "shop_id")]
        public Int64 ShopID { get; set; }

        [DataMember(Name = "content_id")]
        public string ContentID { get; set; }

        [DataMember(Name = "log_text")]
        public string LogText { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
