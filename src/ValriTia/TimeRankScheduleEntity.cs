/*
 * Pairs a long theme_id with an int server_id, the same width as ServerMasterEntity.ServerID, and
 * holds schedule_date, last_schedule_date and an int between_day. Every date is non-nullable, so a
 * missing one reads as DateTime.MinValue, and a missing between_day reads as 0.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class TimeRankScheduleEntity
    {
        [DataMember(Name = ("theme_id"))]
        public long ThemeID { get; set; }
        [DataMember(Name = ("server_id"))]
        public int ServerID { get; set; }
        [DataMember(Name = ("schedule_date"))]
        public DateTime ScheduleDate { get; set; }
        [DataMember(Name = ("last_schedule_date"))]
        public DateTime LastScheduleDate { get; set; }
        [DataMember(Name = ("between_day"))]
        public int BetweenDay { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
