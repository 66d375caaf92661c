/*
 * Treats null and zero-length strings as empty; whitespace is not empty.
 */
namespace SydeNex
{
    public static class StringEx
    {
        public static bool empty(this string str)
        {
            return str == null || str.Length == 0;
        }
    }
}
