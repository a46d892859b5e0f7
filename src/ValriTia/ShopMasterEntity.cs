/*
 * Maps one shop record to snake_case keys through DataMember names. It holds the shop's names,
 * several login ID and password pairs with their login check strings, a sort position, the
 * server_id it points at, and its dates. ServerID is an int, like ServerMasterEntity.ServerID,
 * while ShopID is a long. A key missing from the input leaves its default: null for strings, 0 for
 * numbers and DateTime.MinValue for dates.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class ShopMasterEntity
    {
        [DataMember(Name = ("shop_id"))]
        public long ShopID { get; set; }
        [DataMember(Name = ("belmenia_id"))]
        public string BelmeniaID { get; set; }
        [DataMember(Name = ("group_id"))]
        public string GroupID { get; set; }
        /// <summary>
        /// The key has an underscore before the digit, shop_name_2, so input keyed shop_name2 would
        /// not fill this property.
        /// </summary>
        [DataMember(Name = ("shop_name_2"))]
        public string ShopName2 { get; set; }
        [DataMember(Name = ("shop_name"))]
        public string ShopName { get; set; }
        [DataMember(Name = ("login_id"))]
        public string LoginID { get; set; }
        [DataMember(Name = ("login_password"))]
        public string LoginPassword { get; set; }
        [DataMember(Name = ("login_id_tabelog"))]
        public string LoginIDTabelog { get; set; }
        [DataMember(Name = ("login_password_tabelog"))]
        public string LoginPasswordTabelog { get; set; }
        [DataMember(Name = ("login_id_hotpepper"))]
        public string LoginIDHotpepper { get; set; }
        [DataMember(Name = ("login_password_hotpepper"))]
        public string LoginPasswordHotpepper { get; set; }
        [DataMember(Name = ("login_id_hitosara"))]
        public string LoginIDHitosara { get; set; }
        [DataMember(Name = ("login_password_hitosara"))]
        public string LoginPasswordHitosara { get; set; }
        [DataMember(Name = ("login_check"))]
        public string LoginCheck { get; set; }
        [DataMember(Name = ("login_check_gurunavi"))]
        public string LoginCheckGurunavi { get; set; }
        [DataMember(Name = ("login_check_tabelog"))]
        public string LoginCheckTabelog { get; set; }
        /// <summary>
        /// The C# name capitalizes the P in HotPepper while the key stays login_check_hotpepper;
        /// only the Name string decides what is matched.
        /// </summary>
        [DataMember(Name = ("login_check_hotpepper"))]
        public string LoginCheckHotPepper { get; set; }
        [DataMember(Name = ("login_check_hitosara"))]
        public string LoginCheckHitosara { get; set; }
        [DataMember(Name = ("sort_num"))]
        public int SortNum { get; set; }
        [DataMember(Name = ("server_id"))]
        public int ServerID { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so an absent del_schedule_date reads as
        /// DateTime.MinValue and cannot be told apart from that value.
        /// </summary>
        [DataMember(Name = ("del_schedule_date"))]
        public DateTime DelScheduleDate { get; set; }
        [DataMember(Name = ("always_timerank"))]
        public string AlwaysTimerank { get; set; }
        [DataMember(Name = ("keep_tabelog_password"))]
        public string KeepTabelogPassword { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
