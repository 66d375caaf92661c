/*
 * Holds a registration response for data-contract serialization: a "data" object with a hash, a
 * message, a buy-type string and a usability string. Assigning BuyTypeStr also sets the BuyType
 * enum. CanBeUsed parses CanBeUsedStr on every read, logs a Login support code when parsing fails
 * and then returns false.
 */
using Prinovex.Frame.Support.ErrorMessage.Presenter;
using SydeNex;
using System;
using System.Runtime.Serialization;

namespace Prinovex.Core.Net.Response {
    [DataContract]
    public class RegistInfo : CodeOnlyInfo {
        [DataMember(Name = "data")]
        public RegistData Data { get; set; }
        [DataContract]
        public class RegistData {
            [DataMember(Name = "hash")]
            public string Hash { get; set; }
            [DataMember(Name = "message")]
            public string Message { get; set; }
            string _buy_type;
            /// <summary>
            /// The raw string is kept as given. Only "10" maps to Floating, and any other value,
            /// including null, maps to Standalone.
            /// </summary>
            public string BuyTypeStr {
                get {
                    return this._buy_type;
                }
                set {
                    try {
                        this._buy_type = value;
                        if(this._buy_type == "10") {
                            this.BuyType = BuyTypes.Floating;
                        }
                        else {
                            this.BuyType = BuyTypes.Standalone;
                        }
                    }
                    catch(Exception e) {
                        SupportCode code = SupportCode.create(ViewCodes.Login, APIErrorDetailCode.convertBuyTypeError);
                        ErrorMessagePresenter.setCatchErrorLog(e, code.ToString(), true);
                        Log.write(e);
                    }
                }
            }
            public string CanBeUsedStr { get; set; }
            public bool CanBeUsed {
                get {
                    try {
                        // Boolean.Parse accepts "true" or "false" in any case, with surrounding
                        // whitespace. Null or any other text throws.
                        return Boolean.Parse(this.CanBeUsedStr);
                    }
                    catch(Exception e) {
                        SupportCode code = SupportCode.create(ViewCodes.Login, APIErrorDetailCode.convertCanBeUsedError);
                        ErrorMessagePresenter.setCatchErrorLog(e, code.ToString(), true);
                        Log.write(e);
                        // A value that cannot be parsed reads as not usable instead of propagating
                        // the exception.
                        return false;
                    }
                }
            }
            /// <summary>
            /// Stays Unknown until BuyTypeStr is assigned, since only that setter changes it.
            /// </summary>
            public BuyTypes BuyType { get; private set; } = BuyTypes.Unknown;
        }
    }
}
