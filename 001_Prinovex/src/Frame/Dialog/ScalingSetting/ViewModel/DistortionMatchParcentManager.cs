/*
 * Keeps one string setting in a single process-wide instance and stores it as JSON in
 * distortionMatchParcent.conf under the config directory. SaveDistortionInfo writes the current
 * instance. LoadDistortionInfo reads a separately deserialized object and copies its value into
 * the singleton through LoadFile. Both methods log I/O and parse errors instead of throwing.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Prinovex.Core.Config;
using SydeNex;
using Newtonsoft.Json;

namespace Prinovex.Frame.Dialog.ScalingSetting.ViewModel
{
    [DataContract]
    public class DistortionMatchParcentManager
    {
        /// <summary>
        /// Created once when the class is first used; the private constructor below leaves Instance
        /// as the only shared object.
        /// </summary>
        private static DistortionMatchParcentManager _instance = new DistortionMatchParcentManager();

        private DistortionMatchParcentManager() { }

        public static DistortionMatchParcentManager Instance
        {
            get { return _instance; }
        }

        [DataMember(Name = "distortion_match_parcent_value")]
        public string DistortionMatchParcentValue { get; set; }

        public void SaveDistortionInfo()
        {
            string configDir = ConfigPath.ConfigDir;
            string filename = configDir + "\\distortionMatchParcent.conf";

            try
            {
                // FileMode.Create cannot make missing directories, so the directory is created
                // first; an existing file is truncated and overwritten.
                if (!Directory.Exists(configDir)) Directory.CreateDirectory(configDir);

                using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
                using (StreamWriter sw = new StreamWriter(fs))
                    sw.WriteLine(this.convertToJson());
            }
            catch (Exception e)
            {
                // Failures are only logged, so the caller cannot tell that a save failed.
                Log.write(e);
            }

        }

        public bool LoadDistortionInfo()
        {
            string configDir = ConfigPath.ConfigDir;
            if (!Directory.Exists(configDir)) Directory.CreateDirectory(configDir);
            string filename = configDir + "\\distortionMatchParcent.conf";


            // A missing file returns false and leaves the current value as it was.
            if (!File.Exists(filename))
            {
                return false;
            }

            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open))
                {
                    if (!LoadFile(result: fs.convertFromJson<DistortionMatchParcentManager>()))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Log.write(e);
                return false;
            }
        }

        /// <summary>
        /// A null deserialization result resets the value to an empty string and reports failure;
        /// otherwise only this one member is copied into the instance.
        /// </summary>
        private bool LoadFile(DistortionMatchParcentManager result)
        {
            if (result == null)
            {
                DistortionMatchParcentValue = "";
                return false;
            }

            this.DistortionMatchParcentValue = result.DistortionMatchParcentValue;
            return true;
        }
    }
}
