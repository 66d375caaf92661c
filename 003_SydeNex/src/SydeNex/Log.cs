/*
 * Appends exception reports and free text to the log file whose path ConfigPath provides, opening
 * the file for each write. Debug text goes to Trace instead.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using Prinovex.Core.Config;

namespace SydeNex
{
    public static class Log
    {
        static Log()
        {
        }

        /// <summary>
        /// Returns the application-data parent folder, not the folder that holds the log file.
        /// </summary>
        public static string DirectoryPath
        {
            get { return ConfigPath.getParentDir(); }
        }

        public static void write(Exception e)
        {
            var strb = new StringBuilder();
            strb.AppendLine(e.Source + " : " + e.Message + " [ "+e.TargetSite +" ]");
            strb.AppendLine(e.StackTrace);

            // Output: a line with the bracketed time, then source, message and target method, then
            // the stack trace.
            writeToFile(string.Format("[{0}]\r\n{1}",DateTime.Now,strb), true);
        }

        /// <summary>
        /// Calls to this overload are removed at compile time unless the calling code defines
        /// DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        public static void write(string str)
        {
            Trace.WriteLine(str);
        }

        public static void write(string str, bool f)
        {
            writeToFile(str,true);
        }

        /// <summary>
        /// Any write error is swallowed, so logging never throws to its caller; append false
        /// replaces the file.
        /// </summary>
        public static void writeToFile(string str, bool append = true)
        {
            try {
                using(StreamWriter writer = new StreamWriter(ConfigPath.getLogFilePath(), append, Encoding.UTF8)) {
                    writer.WriteLine(str);
                }
            } catch(Exception) {
            }
        }
    }
}
