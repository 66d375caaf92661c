/*
 * Adds a "data" object with device and user counts to the code-only response, and exposes each
 * count both as the raw JSON text and as an integer property that parses it on every read. Parsing
 * problems never throw: they are logged with a count-specific support code and turn into -1.
 * Because the class derives from CodeOnlyInfo, the same response also carries the parsed "code".
 */
using System;
using Newtonsoft.Json;
using SydeNex;
using Prinovex.Frame.Splash;
using Prinovex.Frame.Support.ErrorMessage.Presenter;
using Log = SydeNex.Log;
using Util = SydeNex;

namespace Prinovex.Core.Net.Response
{
    [System.Runtime.Serialization.DataContract]
    public class CountInfo : CodeOnlyInfo
    {
        [System.Runtime.Serialization.DataMember(Name = "data")]
        public CountData Data { get; set; }

        [System.Runtime.Serialization.DataContract]
        public class CountData
        {
            [System.Runtime.Serialization.DataMember(Name = "dcount")]
            public string DeviceCountStr { get; set; }

            /// <summary>
            /// Read-only view of DeviceCountStr; it re-parses on each access and holds no cached
            /// value.
            /// </summary>
            [System.Runtime.Serialization.IgnoreDataMember]
            public int DeviceCount
            {
                get
                {
                    try
                    {
                        // Null, empty or non-numeric text throws here, so every such case is
                        // logged before -1 is returned.
                        return int.Parse(this.DeviceCountStr);
                    }
                    catch (Exception ex)
                    {
                        SupportCode sc = SydeNex.SupportCode.create<SplashView>(new SplashView(), APIErrorDetailCode.CountInfo_ParseDeviceCount);
                        ErrorMessagePresenter.setCatchErrorLog(ex, sc.ToString(), true);
                        Util.Log.write(ex);
                        return -1;
                    }
                }
            }

            [System.Runtime.Serialization.DataMember(Name = "ucount")]
            public string UserCountStr { get; set; }

            [System.Runtime.Serialization.IgnoreDataMember]
            public int UserCount
            {
                get
                {
                    try
                    {
                        // Unlike DeviceCount, a null or empty user count returns -1 without
                        // logging; only non-empty text that fails to parse is logged.
                        if (string.IsNullOrEmpty(this.UserCountStr)) return -1;
                        return int.Parse(this.UserCountStr);
                    }
                    catch (Exception ex)
                    {
                        SupportCode sc = SydeNex.SupportCode.create<SplashView>(new SplashView(), APIErrorDetailCode.CountInfo_ParseUserCount);
                        ErrorMessagePresenter.setCatchErrorLog(ex, sc.ToString(), true);
                        Util.Log.write(ex);
                        // Same -1 as the empty case, so callers cannot tell a missing user count
                        // from a malformed one.
                        return -1;
                    }
                }
            }
        }
    }
}
