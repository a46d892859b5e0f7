/*
 * Stores a timer_state string for one shop and theme, keyed by the long shop_id and theme_id and
 * labelled by content_id, pref_id and theme_type strings. Only the DataMember Name strings fix the
 * wire keys, so renaming a property leaves its key unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class TimeRankStateEntity
    {
        [DataMember(Name = ("shop_id"))]
        public long ShopID { get; set; }
        [DataMember(Name = ("content_id"))]
        public string ContentID { get; set; }
        [DataMember(Name = ("pref_id"))]
        public string PrefID { get; set; }
        [DataMember(Name = ("theme_id"))]
        public long ThemeID { get; set; }
        [DataMember(Name = ("theme_type"))]
        public string ThemeType { get; set; }
        [DataMember(Name = ("timer_state"))]
        public string TimerState { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
