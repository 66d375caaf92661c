/*
 * Converts objects to and from JSON with DataContractJsonSerializer. Failures are logged and
 * return null or default(T) instead of throwing, so callers test for null.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace SydeNex
{
    public static class JsonEx
    {
        public static string convertToJson<T>(this T obj)
        {
            string ret = null;
            try {
                using(var memoryStream = new MemoryStream()) {
                    using(var sr = new StreamReader(memoryStream)) {
                        // The contract is built from T, the static type, not from obj's runtime
                        // type.
                        var serializer = new DataContractJsonSerializer(typeof(T));
                        serializer.WriteObject(memoryStream, obj);
                        // Rewind so the reader starts at the serializer's first byte.
                        memoryStream.Position = 0;
                        ret = sr.ReadToEnd();
                    }
                }
            } catch(Exception e) {
                Log.write(e);
                ret = null;
            }
            return ret;
        }

        public static byte[] convertToJsonBytes<T>(T obj)
        {
            var str = convertToJson<T>(obj);
            if(str == null) {
                return null;
            }

            return Encoding.UTF8.GetBytes(str);
        }

        public static T convertFromJson<T>(string json)
        {
            try {
                // A null json throws inside the try and comes back as default(T).
                using(var memorystream = new MemoryStream(Encoding.UTF8.GetBytes(json))) {
                    return convertFromJson<T>(memorystream);
                }
            } catch(Exception e) {
                Log.write(e);
                return default(T);
            }
        }

        /// <summary>
        /// Reads from the stream's current position. For value types a failure gives default(T),
        /// such as 0, which can't be told apart from real data.
        /// </summary>
        public static T convertFromJson<T>(this Stream input)
        {
            T obj = default(T);
            try {
                var serializer = new DataContractJsonSerializer(typeof(T));
                obj = (T)serializer.ReadObject(input);
            } catch(Exception e) {
                Log.write(e);
                obj = default(T);
            }
            return obj;
        }
    }
}
