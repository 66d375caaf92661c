using System;
using System.Security.Cryptography;
using System.Text;

namespace SydeNex
{
    /// <summary>
    /// run returns a different hash on each call even for the same input, because a timestamp and a
    /// counter are mixed in.
    /// </summary>
    public static class HashGenerator
    {
        private static long _count;

        /// <summary>
        /// md5でハッシュ生成
        /// </summary>
        /// <returns>The run.</returns>
        /// <param name="str">String.</param>
        public static string run(string str)
        {
            // Whole milliseconds from DateTime.Now.Ticks, so calls within the same millisecond get
            // the same value.
            var timestamp = (long)new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds;

            // The call count keeps two calls in the same millisecond (the same file on both
            // sides) apart, so each gets a folder of its own.
            var count = System.Threading.Interlocked.Increment(ref _count);

            return mainGenerator(Encoding.UTF8.GetBytes(str + timestamp + "_" + count));
        }

        /// <summary>
        /// md5ハッシュ生成器
        /// </summary>
        /// <returns>The generator.</returns>
        /// <param name="srcBytes">Source bytes.</param>
        private static string mainGenerator(byte[] srcBytes)
        {
            // MD5 gives 16 bytes, so the result is always 32 lowercase hex characters; byte 0x0A
            // becomes "0a".
            MD5 md5 = MD5.Create();
            byte[] data = md5.ComputeHash(srcBytes);

            StringBuilder sb = new StringBuilder();
            foreach(byte b in data) {
                // 16進数2桁で変換
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
