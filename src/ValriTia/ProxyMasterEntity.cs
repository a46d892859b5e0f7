/*
 * Holds one proxy server entry: address, port, login and an ordering number. It has no
 * data-contract attributes, so serializers use the property names as they stand, and IsDead is a
 * string, not a bool.
 */
using System;

namespace ValriTia
{
    public class ProxyMasterEntity
    {
        public Int32 ProxyID { get; set; }
        public string IPAddress { get; set; }
        public Int32 PortNo { get; set; }
        public string LoginID { get; set; }
        public string LoginPassword { get; set; }
        public string IsDead { get; set; }
        public Int32 ExecOrder { get; set; }

        public DateTime RegistDate { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
