/*
 * Maps a string pref_id to a name as a data contract. CustomerMasterEntity holds a member with the
 * same pref_id name, also as a string.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class PrefMasterEntity
    {
        [DataMember(Name = "pref_id")]
        public string PrefID { get; set; }

        [DataMember(Name = "pref_name")]
        public string PrefName { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
