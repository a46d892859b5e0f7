/*
 * Holds one content master row as a data contract, mapping snake_case member names such as
 * content_id onto properties. UpdatableCount is a 32-bit count, and both dates are
 * DateTime.MinValue when unset.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class ContentMasterEntity
    {
        [DataMember(Name = "content_id")]
        public string ContentID { get; set; }

        [DataMember(Name = "content_name")]
        public string ContentName { get; set; }

        [DataMember(Name = "updatable_count")]
        public Int32 UpdatableCount { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
