/*
 * A request body carrying the inherited hash plus a count. The count goes out as a JSON string
 * under "count" rather than as a number, because only the private string property is a data
 * member.
 */
using Prinovex.Frame.Splash;
using Prinovex.Frame.Support.ErrorMessage.Presenter;
using SydeNex;
using System.Runtime.Serialization;

namespace Prinovex.Core.Net.Request
{
    [DataContract]
    public class CountupParam : HashOnlyParam
    {
        [DataMember(Name = "count")]
        private string CountStr { 
            get; 
            set; 
        }

        /// <summary>
        /// Write-only and not serialized itself: the int is kept only as its text form, so 42 is
        /// sent as "42" and cannot be read back as a number.
        /// </summary>
        [IgnoreDataMember]
        public int Count
        {
            set{
                try
                {
                    CountStr = string.Format("{0}", value);
                }
                catch (System.Exception ex)
                {
                    // On failure CountStr keeps its previous value. The exception is recorded
                    // twice: once through the error presenter with a support code built for a new
                    // splash view, and once through Log.write.
                    var code = SupportCode.create(new SplashView(), APIErrorDetailCode.CODE_NULL);
                    ErrorMessagePresenter.setCatchErrorLog(ex, code.ToString(), true);
                    Log.write(ex);
                }
            }
        }
    }
}
