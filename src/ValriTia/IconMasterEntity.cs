/*
 * Holds one icon master row as a data contract, pairing a string icon ID with a name and a value
 * string. Both dates are DateTime.MinValue when unset.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class IconMasterEntity
    {
        [DataMember(Name = "icon_id")]
        public string IconID { get; set; }

        [DataMember(Name = "icon_name")]
        public string IconName { get; set; }

        [DataMember(Name = "icon_value")]
        public string IconValue { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
