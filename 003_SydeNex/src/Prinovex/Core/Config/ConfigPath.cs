/*
 * Sets up the application's per-user folder layout once, the first time any member is touched. It
 * creates a Prinovex5 folder under the roaming application-data folder and picks a licenses path
 * whose place depends on URL.IsProductionMode. It also empties the log file at start-up. The
 * getters and properties afterwards only hand back these fixed strings.
 */
using System;
using System.IO;
using Prinovex.Model.Data;

namespace Prinovex.Core.Config
{
    public static class ConfigPath
    {
        private static readonly string ParentDir;
        private static readonly string LicenceFilePath;
        private static readonly string LogFilePath;

        /// <summary>
        /// If a folder can't be created, the exception surfaces as a TypeInitializationException on
        /// this use and every later use of the class.
        /// </summary>
        static ConfigPath()
        {
            ParentDir  = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            ConfigDir  = ParentDir + @"\Prinovex5";
            if(!Directory.Exists(ConfigDir)) {
                Directory.CreateDirectory(ConfigDir);
            }

            // Outside production mode the licenses path sits in a DEBUG subfolder, so debug runs
            // keep it apart from the production one.
            if(URL.IsProductionMode) {
                LicenceFilePath = ConfigDir + @"\licenses";
            } else {
                string path    = ConfigDir + @"\DEBUG";
                LicenceFilePath = path + @"\licenses";
                if(!Directory.Exists(path)) {
                    Directory.CreateDirectory(path);
                }
            }

            LogFilePath = ConfigDir + @"\log";
            // File.Create truncates an existing log to zero length, so each process start begins
            // with an empty log. Dispose releases the handle so Log can reopen the file per write.
            File.Create(LogFilePath).Dispose();
        }

        public static string V3ConfigDir {
            // Built on each read and never created here.
            get { return ParentDir + @"\Prinovex"; }
        }

        public static string getParentDir()
        {
            return ParentDir;
        }

        public static string getLicenceFilePath()
        {
            return LicenceFilePath;
        }

        public static string getLogFilePath()
        {
            return LogFilePath;
        }

        public static string ConfigDir {
            get;
            private set;
        }
    }
}
