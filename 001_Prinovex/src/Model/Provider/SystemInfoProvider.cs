using System;
using System.Reflection;

namespace Prinovex.Model.Provider
{
    public sealed class SystemInfoProvider : ISystemInfoProvider
    {
        public SystemInfoProvider()
        {
            // AppVersion is set to the four-part assembly version, or to an empty string if
            // reading it throws.
            try
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                AppVersion = String.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
            }
            catch (Exception)
            {
                AppVersion = "";
            }
        }

        public string AppVersion { get; }
    }
}
