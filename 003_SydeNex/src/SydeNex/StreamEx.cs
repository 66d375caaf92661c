/*
 * Stream helpers used by the HTTP code: an exact-length read and a chunked copy.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace SydeNex
{
    public static class StreamEx
    {
        public static byte[] readBytes(this Stream strm, int size)
        {
            try {
                var result = new byte[size];
                // 一度に全部読めるとは限らないので、size に達するか終端に来るまで読み足す
                int offset = 0, read_size;
                while(offset < size && (read_size = strm.Read(result, offset, size - offset)) > 0) {
                    offset += read_size;
                }
                // The stream ended before size bytes arrived. This exception is logged and
                // rethrown, as is the one a negative size raises; a size of 0 returns an empty
                // array.
                if(offset != size) {
                    throw new Exception();
                }
                return result;
            } catch(Exception e) {
                Log.write(e);
                throw e;
            }
        }

        /// <summary>
        /// Reads synchronously in 10,240-byte chunks and writes each one asynchronously until Read
        /// returns 0. The output is not rewound or flushed.
        /// </summary>
        public async static Task outputToStream(this Stream input, Stream output)
        {
            int readSize     = 0;
            const int bufLen = 10240;
            var readBytes = new byte[bufLen];
            while((readSize = input.Read(readBytes, 0, bufLen)) > 0) {
                await output.WriteAsync(readBytes, 0, readSize);
            }
        }
    }
}
