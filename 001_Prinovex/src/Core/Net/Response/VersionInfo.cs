/*
 * A response contract extending CodeOnlyInfo with a nested "data" object whose only field is a
 * version string. Any comparison of versions is left to callers.
 */
using System.Runtime.Serialization;

namespace Prinovex.Core.Net.Response
{
    [DataContract]
    public class VersionInfo : CodeOnlyInfo
    {
        [DataMember(Name = "data")]
        public VersionData Data{
            get;
            set;
        }
        [DataContract]
        public class VersionData
        {
            [DataMember(Name = "version")]
            public string Version
            {
                get;
                set;
            }
        }
    }
}
