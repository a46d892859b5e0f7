/*
 * Maps one server record between C# properties and snake_case keys through DataMember names; for
 * example, ServerID is read from and written as server_id.
 */
using System;
using System.Runtime.Serialization;

namespace ValriTia
{
    [DataContract]
    public class ServerMasterEntity
    {
        [DataMember(Name = ("server_id"))]
        public int ServerID { get; set; }
        [DataMember(Name = ("ip_address"))]
        public string IPAddress { get; set; }
        [DataMember(Name = ("user_id"))]
        public string UserID { get; set; }
        [DataMember(Name = ("user_password"))]
        public string UserPassword { get; set; }
        [DataMember(Name = ("control_panel_url"))]
        public string ControlPanelUrl { get; set; }
        [DataMember(Name = ("server_state"))]
        public string ServerState { get; set; }
        [DataMember(Name = ("server_note"))]
        public string ServerNote { get; set; }
        /// <summary>
        /// Version and Memory carry no DataMember, so a data-contract serializer neither reads nor
        /// writes them, and they stay null unless code sets them.
        /// </summary>
        public string Version { get; set; }
        public string Memory { get; set; }
        [DataMember(Name = ("regist_date"))]
        public DateTime RegistDate { get; set; }
        [DataMember(Name = ("update_date"))]
        public DateTime UpdateDate { get; set; }

    }
}
