/*
 * Small null-tolerant helpers for collections.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;

namespace SydeNex
{
    public static class CollectionEx
    {
        public static bool containsKey(this NameValueCollection c, string key)
        {
            // Get returns null both for a missing key and for a key stored with a null value, so
            // AllKeys settles the second case.
            return c.Get(key) != null || c.AllKeys.Contains(key);
        }

        public static bool empty(this ICollection c)
        {
            return c == null || c.Count == 0;
        }
    }
}
