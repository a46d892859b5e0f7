/*
 * Holds one timer of a shop for a content_id, with an int timer_id, a string time, a
 * sub_content_id and an int template_id. The last three match one numbered slot of
 * TimerTemplateEntity, which holds Time, SubContentID and TemplateID twenty-four times over.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class TimerEntity
    {
        [DataMember(Name = ("shop_id"))]
        public long ShopID { get; set; }
        [DataMember(Name = ("content_id"))]
        public string ContentID { get; set; }
        [DataMember(Name = ("timer_id"))]
        public int TimerID { get; set; }
        [DataMember(Name = ("time"))]
        public string Time { get; set; }
        [DataMember(Name = ("sub_content_id"))]
        public string SubContentID { get; set; }
        [DataMember(Name = ("template_id"))]
        public int TemplateID { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
