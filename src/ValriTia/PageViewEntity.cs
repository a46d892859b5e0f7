/*
 * Counts page views for one shop at one pv_time value as a data contract. pv_time is a string, so
 * its values match and sort as text, and the count is a 32-bit integer.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class PageViewEntity
    {
        [DataMember(Name = "shop_id")]
        public Int64 ShopID { get; set; }

        [DataMember(Name = "pv_time")]
        public string PvTime { get; set; }

        [DataMember(Name = "pv_time_count")]
        public Int32 PvTimeCount { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
