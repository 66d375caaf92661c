/*
 * Data contract holding proxy settings: an enable flag, an address and a port kept as a string.
 */
using System.Runtime.Serialization;

namespace Prinovex.Model.Data
{
    [DataContract]
    public class ProxyInfo
    {
        [DataMember(Name = "enable")]
        public bool Enable { get; set; }

        [DataMember(Name = "address")]
        public string Address { get; set; }

        [DataMember(Name = "port")]
        public string Port { get; set; }
    }
}
