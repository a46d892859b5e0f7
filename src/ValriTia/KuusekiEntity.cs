/*
 * Links a shop and a content ID to a timer ID and a kuuseki_id string as a data contract. The
 * timer ID is a 32-bit number, while the kuuseki and content IDs are compared as text.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class KuusekiEntity
    {
        [DataMember(Name = "shop_id")]
        public Int64 ShopID { get; set; }

        [DataMember(Name = "content_id")]
        public string ContentID { get; set; }

        [DataMember(Name = "timer_id")]
        public Int32 TimerID { get; set; }

        [DataMember(Name = "kuuseki_id")]
        public string KuusekiId { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// This property has no DataMember attribute, and the class is marked DataContract, so
        /// DataContractSerializer neither writes nor reads it.
        /// </summary>
        public string TakeoutId { get; set; }
    }
}
