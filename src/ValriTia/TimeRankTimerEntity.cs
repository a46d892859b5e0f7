/*
 * Holds one timer of a shop under a theme: an int timer_id, a time kept as a string rather than
 * parsed, and the theme_type. It also carries the long shop_id and theme_id it belongs to, and its
 * dates.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class TimeRankTimerEntity
    {
        [DataMember(Name = ("shop_id"))]
        public long ShopID { get; set; }
        [DataMember(Name = ("theme_id"))]
        public long ThemeID { get; set; }
        [DataMember(Name = ("theme_type"))]
        public string ThemeType { get; set; }
        [DataMember(Name = ("timer_id"))]
        public int TimerID { get; set; }
        [DataMember(Name = ("time"))]
        public string Time { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
