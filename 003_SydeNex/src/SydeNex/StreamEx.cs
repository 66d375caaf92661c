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
                if(strm.Read(result, 0, size) != size) {
                    throw new Exception();
                }
                return result;
            } catch(Exception e) {
                Log.write(e);
                throw e;
            }
        }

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
