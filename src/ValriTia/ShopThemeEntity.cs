/*
 * Links one shop to one theme by the long ShopID and ThemeID pair. It carries
 * timerank_timer_exists as a string, with registration and update dates, under DataMember key
 * names.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class ShopThemeEntity
    {
        [DataMember(Name = ("shop_id"))]
        public long ShopID { get; set; }
        [DataMember(Name = ("theme_id"))]
        public long ThemeID { get; set; }
        [DataMember(Name = ("timerank_timer_exists"))]
        public string TimeRankTimerExists { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
