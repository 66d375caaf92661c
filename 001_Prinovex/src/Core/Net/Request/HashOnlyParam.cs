/*
 * A data-contract request body holding only a hash, sent under the key "hash"; CountupParam
 * extends it.
 */
using System.Runtime.Serialization;

namespace Prinovex.Core.Net.Request
{
    [DataContract]
    public class HashOnlyParam
    {
        [DataMember(Name = "hash")]
        public string Hash
        {
            get;
            set;
        }
    }
}
