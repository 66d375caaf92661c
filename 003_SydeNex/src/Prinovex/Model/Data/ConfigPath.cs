/*
 * Works out the configuration folder once, from the log directory, when the class is first used,
 * and hands it and its parent out through read-only getters.
 */
using SydeNex;

namespace Prinovex.Model.Data {
    public static class ConfigPath {
        private static readonly string ParentDir, ConfigDir;

        static ConfigPath() {
            ParentDir = Log.DirectoryPath;
            // This is built from ParentDir, so it has to be assigned after ParentDir.
            ConfigDir = ParentDir + @"\\Prinovex";
        }

        public static string getConfigDir() {
            return ConfigDir;
        }

        public static string getParentDir() {
            return ParentDir;
        }
    }
}
