/*
 * Holds one genre master row as a data contract, pairing a genre ID with a name and a value
 * string, all stored as strings. SaishinEntity refers to a genre through its own genre_id string.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class GenreMasterEntity
    {
        [DataMember(Name = "genre_id")]
        public string GenreID { get; set; }

        [DataMember(Name = "genre_name")]
        public string GenreName { get; set; }

        [DataMember(Name = "genre_value")]
        public string GenreValue { get; set; }

        [DataMember(Name = "regist_date")]
        public DateTime RegistDate { get; set; }

        [DataMember(Name = "update_date")]
        public DateTime UpdateDate { get; set; }
    }
}
