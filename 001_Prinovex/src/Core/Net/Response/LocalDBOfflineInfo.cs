/*
 * Data contract for offline usage records: a license code, a sub code, a hash and a list of
 * count/date entries. The constructor starts the list empty for objects built in code. The data
 * contract serializers do not run constructors, though, so after deserialization CountAndDate is
 * null when "countanddate" is absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Prinovex.Core.Net.Response
{
    [DataContract]
    public class LocalDBOfflineInfo
    {
        public LocalDBOfflineInfo(){
            CountAndDate = new List<CountAndDateInfo>();
        }
        [DataMember(Name = "license_code")]
        public string License_Code{
            get; 
            set;
        }

        [DataMember(Name = "sub_code")]
        public string Sub_Code
        {
            get;
            set;
        }

        [DataMember(Name = "hash")]
        public string Hash{
            get;
            set;
        }

        [DataMember(Name = "countanddate")]
        public List<CountAndDateInfo> CountAndDate
        {
            get;
            set;
        }
    }

    [DataContract]
    public class CountAndDateInfo
    {
        /// <summary>
        /// Serialized as a JSON number, unlike the string count that CountupParam sends.
        /// </summary>
        [DataMember(Name = "count")]
        public int Count{
            get;
            set;
        }

        /// <summary>
        /// Kept as raw text; no date format is parsed or checked here.
        /// </summary>
        [DataMember(Name = "date")]
        public string Date{
            get;
            set;
        }
    }
}
