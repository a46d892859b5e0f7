/*
 * Keeps an int shop_num for one theme_id and theme_type pair, with registration and update dates,
 * each bound to its snake_case key by a DataMember name.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class TimeRankShopNumEntity
    {
        [DataMember(Name = ("theme_id"))]
        public long ThemeID { get; set; }
        [DataMember(Name = ("theme_type"))]
        public string ThemeType { get; set; }
        [DataMember(Name = ("shop_num"))]
        public int ShopNum { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
