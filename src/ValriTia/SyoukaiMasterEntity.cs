/*
 * Holds a syoukai_code with its dates, keyed by Json.NET JsonProperty names. No property carries
 * DataMember, so a data-contract serializer would write none of them.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ValriTia
{
    [DataContract]
    public class SyoukaiMasterEntity
    {
        [JsonProperty("syoukai_code")]
        public string SyoukaiCode { get; set; }
        [JsonProperty("regist_date")]
        public DateTime RegistDate { get; set; }
        [JsonProperty("update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
