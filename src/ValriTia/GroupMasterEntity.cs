/*
 * Holds one group master row as a data contract: a named group tied to a customer by the same
 * belmenia_id member name that CustomerMasterEntity uses. The group ID is a string, so groups
 * compare and sort as text.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class GroupMasterEntity
    {
        [DataMember(Name = "belmenia_id")]
        public string BelmeniaID { get; set; }

        [DataMember(Name = "group_id")]
        public string GroupID { get; set; }

        [DataMember(Name = "group_name")]
        public string GroupName { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
