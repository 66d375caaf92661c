/*
 * Turns a server response whose only required field is the "code" text into an integer status,
 * with Code returning 300 instead of throwing when the text cannot be parsed.
 */
using System;
using System.Net.Http;
using Prinovex.Frame.Splash;
using Prinovex.Frame.Support.ErrorMessage.Presenter;
using SydeNex;
using Newtonsoft.Json;
using Log = SydeNex.Log;
using Util = SydeNex;

namespace Prinovex.Core.Net.Response
{
    /// <summary>
    /// Deserialized through the DataContract attributes, so only members marked DataMember are
    /// filled from the JSON.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CodeOnlyInfo
    {
        [System.Runtime.Serialization.DataMember(Name = "code")]
        private string CodeStr { get; set; }

        [System.Runtime.Serialization.IgnoreDataMember]
        public int Code
        {
            get
            {
                try
                {
                    // For example, "200" gives 200, while null, "abc" or a value past int range
                    // throws and falls to the catch.
                    return int.Parse(this.CodeStr);
                }
                catch (Exception ex)
                {
                    SupportCode sc = SydeNex.SupportCode.create<SplashView>(new SplashView(), APIErrorDetailCode.CodeOnlyInfo_Code_int);
                    // Records the failure through the error presenter and the log before returning
                    // the fallback, so a bad code never surfaces as an exception to callers.
                    ErrorMessagePresenter.setCatchErrorLog(ex, sc.ToString(), true);
                    Util.Log.write(ex);
                    return 300;
                }
            }
        }
    }
}
