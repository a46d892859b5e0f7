/*
 * Describes one theme by its long ThemeID, a string pref_id, its name, theme_url, a check_error
 * string and its dates, all under DataMember keys. The same long ThemeID is what ShopThemeEntity
 * and the TimeRank entities carry as theme_id.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class ThemeMasterEntity
    {
        [DataMember(Name = ("theme_id"))]
        public long ThemeID { get; set; }
        [DataMember(Name = ("pref_id"))]
        public string PrefID { get; set; }
        [DataMember(Name = ("theme_name"))]
        public string ThemeName { get; set; }
        [DataMember(Name = ("theme_url"))]
        public string ThemeUrl { get; set; }
        [DataMember(Name = ("check_error"))]
        public string CheckError { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
