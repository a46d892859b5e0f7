/*
 * Stores a timer template for one shop_id, content_id and youbi_id, with a Valid flag and
 * twenty-four numbered slots. Each slot is spread over four properties: TimeN, SubContentIDN,
 * TemplateIDN and KuusekiIdN. Each property maps to its own numbered key through DataMember, so
 * the slots are flat fields rather than an array. Code that walks the slots has to name each
 * property or build its name, since nothing here indexes them.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    /// <summary>
    /// Every slot number from 1 to 24 appears exactly once in each of the four groups, 96 slot
    /// properties in all. Adding a slot means adding one property to each group, with keys that
    /// follow the same pattern.
    /// </summary>
    [DataContract]
    public class TimerTemplateEntity
    {
        [DataMember(Name = ("shop_id"))]
        public long ShopID { get; set; }
        /// <summary>
        /// ContentID is a string while ShopID is a long; TimerEntity and TimeRankStateEntity use
        /// the same shop_id and content_id pair of types.
        /// </summary>
        [DataMember(Name = ("content_id"))]
        public string ContentID { get; set; }
        /// <summary>
        /// YoubiID is kept as a string, with no range check here.
        /// </summary>
        [DataMember(Name = ("youbi_id"))]
        public string YoubiID { get; set; }
        /// <summary>
        /// Valid is the only bool here; when valid is absent from the input it reads as false, the
        /// bool default.
        /// </summary>
        [DataMember(Name = ("valid"))]
        public bool Valid { get; set; }
        /// <summary>
        /// Time keys have no underscore before the number, so slot 3 maps to time3. The times are
        /// kept as strings, and nothing here checks their format.
        /// </summary>
        [DataMember(Name = ("time1"))]
        public string Time1 { get; set; }
        [DataMember(Name = ("time2"))]
        public string Time2 { get; set; }
        [DataMember(Name = ("time3"))]
        public string Time3 { get; set; }
        [DataMember(Name = ("time4"))]
        public string Time4 { get; set; }
        [DataMember(Name = ("time5"))]
        public string Time5 { get; set; }
        [DataMember(Name = ("time6"))]
        public string Time6 { get; set; }
        [DataMember(Name = ("time7"))]
        public string Time7 { get; set; }
        [DataMember(Name = ("time8"))]
        public string Time8 { get; set; }
        [DataMember(Name = ("time9"))]
        public string Time9 { get; set; }
        [DataMember(Name = ("time10"))]
        public string Time10 { get; set; }
        [DataMember(Name = ("time11"))]
        public string Time11 { get; set; }
        [DataMember(Name = ("time12"))]
        public string Time12 { get; set; }
        /// <summary>
        /// Slots are independent: clearing Time13 leaves SubContentID13, TemplateID13 and
        /// KuusekiId13 as they were, so code that empties a slot has to reset all four.
        /// </summary>
        [DataMember(Name = ("time13"))]
        public string Time13 { get; set; }
        [DataMember(Name = ("time14"))]
        public string Time14 { get; set; }
        [DataMember(Name = ("time15"))]
        public string Time15 { get; set; }
        [DataMember(Name = ("time16"))]
        public string Time16 { get; set; }
        [DataMember(Name = ("time17"))]
        public string Time17 { get; set; }
        [DataMember(Name = ("time18"))]
        public string Time18 { get; set; }
        [DataMember(Name = ("time19"))]
        public string Time19 { get; set; }
        [DataMember(Name = ("time20"))]
        public string Time20 { get; set; }
        [DataMember(Name = ("time21"))]
        public string Time21 { get; set; }
        [DataMember(Name = ("time22"))]
        public string Time22 { get; set; }
        [DataMember(Name = ("time23"))]
        public string Time23 { get; set; }
        /// <summary>
        /// Time24 closes the time group. Slot n's time pairs with SubContentIDn, TemplateIDn and
        /// KuusekiIdn by number alone; nothing else links them.
        /// </summary>
        [DataMember(Name = ("time24"))]
        public string Time24 { get; set; }
        /// <summary>
        /// Sub-content keys are sub_content_id plus the slot number with no extra underscore; for
        /// example, SubContentID12 maps to sub_content_id12. A missing key leaves the property
        /// null.
        /// </summary>
        [DataMember(Name = ("sub_content_id1"))]
        public string SubContentID1 { get; set; }
        [DataMember(Name = ("sub_content_id2"))]
        public string SubContentID2 { get; set; }
        [DataMember(Name = ("sub_content_id3"))]
        public string SubContentID3 { get; set; }
        [DataMember(Name = ("sub_content_id4"))]
        public string SubContentID4 { get; set; }
        [DataMember(Name = ("sub_content_id5"))]
        public string SubContentID5 { get; set; }
        [DataMember(Name = ("sub_content_id6"))]
        public string SubContentID6 { get; set; }
        [DataMember(Name = ("sub_content_id7"))]
        public string SubContentID7 { get; set; }
        [DataMember(Name = ("sub_content_id8"))]
        public string SubContentID8 { get; set; }
        [DataMember(Name = ("sub_content_id9"))]
        public string SubContentID9 { get; set; }
        [DataMember(Name = ("sub_content_id10"))]
        public string SubContentID10 { get; set; }
        [DataMember(Name = ("sub_content_id11"))]
        public string SubContentID11 { get; set; }
        [DataMember(Name = ("sub_content_id12"))]
        public string SubContentID12 { get; set; }
        [DataMember(Name = ("sub_content_id13"))]
        public string SubContentID13 { get; set; }
        [DataMember(Name = ("sub_content_id14"))]
        public string SubContentID14 { get; set; }
        [DataMember(Name = ("sub_content_id15"))]
        public string SubContentID15 { get; set; }
        [DataMember(Name = ("sub_content_id16"))]
        public string SubContentID16 { get; set; }
        [DataMember(Name = ("sub_content_id17"))]
        public string SubContentID17 { get; set; }
        [DataMember(Name = ("sub_content_id18"))]
        public string SubContentID18 { get; set; }
        [DataMember(Name = ("sub_content_id19"))]
        public string SubContentID19 { get; set; }
        [DataMember(Name = ("sub_content_id20"))]
        public string SubContentID20 { get; set; }
        [DataMember(Name = ("sub_content_id21"))]
        public string SubContentID21 { get; set; }
        [DataMember(Name = ("sub_content_id22"))]
        public string SubContentID22 { get; set; }
        [DataMember(Name = ("sub_content_id23"))]
        public string SubContentID23 { get; set; }
        [DataMember(Name = ("sub_content_id24"))]
        public string SubContentID24 { get; set; }
        /// <summary>
        /// Template IDs are ints, so a missing template_idN reads as 0 rather than null, and cannot
        /// be told apart from an explicit 0 in the input.
        /// </summary>
        [DataMember(Name = ("template_id1"))]
        public int TemplateID1 { get; set; }
        [DataMember(Name = ("template_id2"))]
        public int TemplateID2 { get; set; }
        [DataMember(Name = ("template_id3"))]
        public int TemplateID3 { get; set; }
        [DataMember(Name = ("template_id4"))]
        public int TemplateID4 { get; set; }
        [DataMember(Name = ("template_id5"))]
        public int TemplateID5 { get; set; }
        [DataMember(Name = ("template_id6"))]
        public int TemplateID6 { get; set; }
        [DataMember(Name = ("template_id7"))]
        public int TemplateID7 { get; set; }
        [DataMember(Name = ("template_id8"))]
        public int TemplateID8 { get; set; }
        [DataMember(Name = ("template_id9"))]
        public int TemplateID9 { get; set; }
        [DataMember(Name = ("template_id10"))]
        public int TemplateID10 { get; set; }
        [DataMember(Name = ("template_id11"))]
        public int TemplateID11 { get; set; }
        /// <summary>
        /// As a worked slot, TemplateID12 sits with Time12, SubContentID12 and KuusekiId12. The
        /// first three carry the same fields as one TimerEntity (Time, SubContentID and
        /// TemplateID), while KuusekiId12 has no counterpart there.
        /// </summary>
        [DataMember(Name = ("template_id12"))]
        public int TemplateID12 { get; set; }
        [DataMember(Name = ("template_id13"))]
        public int TemplateID13 { get; set; }
        [DataMember(Name = ("template_id14"))]
        public int TemplateID14 { get; set; }
        [DataMember(Name = ("template_id15"))]
        public int TemplateID15 { get; set; }
        [DataMember(Name = ("template_id16"))]
        public int TemplateID16 { get; set; }
        [DataMember(Name = ("template_id17"))]
        public int TemplateID17 { get; set; }
        [DataMember(Name = ("template_id18"))]
        public int TemplateID18 { get; set; }
        [DataMember(Name = ("template_id19"))]
        public int TemplateID19 { get; set; }
        [DataMember(Name = ("template_id20"))]
        public int TemplateID20 { get; set; }
        [DataMember(Name = ("template_id21"))]
        public int TemplateID21 { get; set; }
        [DataMember(Name = ("template_id22"))]
        public int TemplateID22 { get; set; }
        [DataMember(Name = ("template_id23"))]
        public int TemplateID23 { get; set; }
        /// <summary>
        /// TemplateID24 ends the int group; with TemplateID1 it bounds the 1 to 24 range that every
        /// slot loop has to cover.
        /// </summary>
        [DataMember(Name = ("template_id24"))]
        public int TemplateID24 { get; set; }
        /// <summary>
        /// The C# names spell Id in mixed case while the keys run from kuuseki_id1 to kuuseki_id24.
        /// Only the Name string is matched, so the casing of the property name has no effect on the
        /// wire.
        /// </summary>
        [DataMember(Name = ("kuuseki_id1"))]
        public string KuusekiId1 { get; set; }
        [DataMember(Name = ("kuuseki_id2"))]
        public string KuusekiId2 { get; set; }
        [DataMember(Name = ("kuuseki_id3"))]
        public string KuusekiId3 { get; set; }
        [DataMember(Name = ("kuuseki_id4"))]
        public string KuusekiId4 { get; set; }
        [DataMember(Name = ("kuuseki_id5"))]
        public string KuusekiId5 { get; set; }
        [DataMember(Name = ("kuuseki_id6"))]
        public string KuusekiId6 { get; set; }
        [DataMember(Name = ("kuuseki_id7"))]
        public string KuusekiId7 { get; set; }
        [DataMember(Name = ("kuuseki_id8"))]
        public string KuusekiId8 { get; set; }
        [DataMember(Name = ("kuuseki_id9"))]
        public string KuusekiId9 { get; set; }
        [DataMember(Name = ("kuuseki_id10"))]
        public string KuusekiId10 { get; set; }
        [DataMember(Name = ("kuuseki_id11"))]
        public string KuusekiId11 { get; set; }
        [DataMember(Name = ("kuuseki_id12"))]
        public string KuusekiId12 { get; set; }
        [DataMember(Name = ("kuuseki_id13"))]
        public string KuusekiId13 { get; set; }
        [DataMember(Name = ("kuuseki_id14"))]
        public string KuusekiId14 { get; set; }
        [DataMember(Name = ("kuuseki_id15"))]
        public string KuusekiId15 { get; set; }
        [DataMember(Name = ("kuuseki_id16"))]
        public string KuusekiId16 { get; set; }
        [DataMember(Name = ("kuuseki_id17"))]
        public string KuusekiId17 { get; set; }
        [DataMember(Name = ("kuuseki_id18"))]
        public string KuusekiId18 { get; set; }
        [DataMember(Name = ("kuuseki_id19"))]
        public string KuusekiId19 { get; set; }
        [DataMember(Name = ("kuuseki_id20"))]
        public string KuusekiId20 { get; set; }
        [DataMember(Name = ("kuuseki_id21"))]
        public string KuusekiId21 { get; set; }
        [DataMember(Name = ("kuuseki_id22"))]
        public string KuusekiId22 { get; set; }
        [DataMember(Name = ("kuuseki_id23"))]
        public string KuusekiId23 { get; set; }
        [DataMember(Name = ("kuuseki_id24"))]
        public string KuusekiId24 { get; set; }
        /// <summary>
        /// RegistDate and UpdateDate are non-nullable, so a template read without them carries
        /// DateTime.MinValue. They describe the template as a whole, not any single slot.
        /// </summary>
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }
    }
}
