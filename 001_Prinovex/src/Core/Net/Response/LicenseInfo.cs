/*
 * A response contract that extends CodeOnlyInfo with a nested "data" object holding license and
 * sub strings. Data is left null when a response has no "data" member, so readers should check it
 * before use.
 */
using System.Runtime.Serialization;

namespace Prinovex.Core.Net.Response
{
    [DataContract]
    public class LicenseInfo : CodeOnlyInfo
    {
        [DataMember(Name = "data")]
        public LicenseData Data {
            get;
            set;
        }
        [DataContract]
        public class LicenseData {
            [DataMember(Name = "license")]
            public string License
            {
                get;
                set;
            }
            [DataMember(Name = "sub")]
            public string Sub
            {
                get;
                set;
            }
        }
    }
}
