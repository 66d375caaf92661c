/*
 * A data-contract registration request carrying license, MAC address, sub code and mail address as
 * strings under the keys "license", "mac", "sub" and "mail". Unlike CountupParam it does not
 * derive from HashOnlyParam, so no hash is sent.
 */
using System.Runtime.Serialization;

namespace Prinovex.Core.Net.Request
{
    [DataContract]
    public class RegistParam
    {
        [DataMember(Name = "license")]
        public string License{
            get;
            set;
        }

        [DataMember(Name = "mac")]
        public string MacAddress{
            get;
            set;
        }

        [DataMember(Name = "sub")]
        public string SubCode
        {
            get;
            set;
        }

        [DataMember(Name = "mail")]
        public string MailAddress
        {
            get;
            set;
        }
    }
}
