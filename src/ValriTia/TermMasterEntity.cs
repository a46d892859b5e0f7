/*
 * Carries one term as three strings, term_id, term_name and term_value, plus registration and
 * update dates, bound to those keys by DataMember names. TermID is a string, unlike the numeric
 * IDs elsewhere.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class TermMasterEntity
    {
        [DataMember(Name = ("term_id"))]
        public string TermID { get; set; }
        [DataMember(Name = ("term_name"))]
        public string TermName { get; set; }
        [DataMember(Name = ("term_value"))]
        public string TermValue { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
