/*
 * Data contract for the login response: the DataMember names map JSON keys onto string properties
 * of UserData. Counts, offline time and the usable flag arrive as strings. The typed properties
 * parse them on every read. On a parse failure they log the exception with a login support code
 * and return a fallback value instead of throwing.
 */
using Prinovex.Frame.Support.ErrorMessage.Presenter;
using SydeNex;
using System;
using System.Runtime.Serialization;

namespace Prinovex.Core.Net.Response {
    /// <summary>
    /// ログイン（認証）の応答。UserData はライセンスファイルにも保存される。
    /// </summary>
    [DataContract]
    public class LoginInfo : CodeOnlyInfo {
        [DataMember(Name = "data")]
        public UserData Data { get; set; }
        [DataContract]
        public class UserData {
            [DataMember(Name = "name")]
            public string Name { get; set; }
            [DataMember(Name = "license")]
            public string LicenseCode { get; set; }
            [DataMember(Name = "sub")]
            public string SubCode { get; set; }
            [DataMember(Name = "available_version")]
            public string AvailableVersion { get; set; }
            [DataMember(Name = "dcount")]
            public string DeviceCountStr { get; set; }
            [DataMember(Name = "ucount")]
            public string UserCountStr { get; set; }
            [DataMember(Name = "maxcount")]
            public string MaxCountStr { get; set; }
            [DataMember(Name = "limittime")]
            public string LimitTimeStr { get; set; }
            [DataMember(Name = "buy_type")]
            public string BuyTypeStr { get; set; }
            [DataMember(Name = "can_be_used")]
            public string CanBeUsedStr { get; set; }

            /// <summary>
            /// 利用枚数
            /// </summary>
            public int UserCount {
                get {
                    try {
                        // ログイン前（空）は -1、記録しない
                        if(string.IsNullOrEmpty(this.UserCountStr)) return -1;
                        // For example, "12" gives 12. "abc", or a value beyond the int range,
                        // throws, and the catch turns that into -1, so -1 means either empty or
                        // unreadable.
                        return int.Parse(this.UserCountStr);
                    }
                    catch(Exception e) {
                        // The detail code records in the error log which field failed to parse.
                        SupportCode code = SupportCode.create(ViewCodes.Login, APIErrorDetailCode.SetUserUsePaperError);
                        ErrorMessagePresenter.setCatchErrorLog(e, code.ToString(), true);
                        Log.write(e);
                        return -1;
                    }
                }
            }

            /// <summary>
            /// 上限枚数（0 は無制限）
            /// </summary>
            public int MaxCount {
                get {
                    try {
                        // ログイン前（空）は -1、記録しない
                        if(string.IsNullOrEmpty(this.MaxCountStr)) return -1;
                        // Empty and unreadable values both give -1, which differs from 0, meaning
                        // unlimited.
                        return int.Parse(this.MaxCountStr);
                    }
                    catch(Exception e) {
                        SupportCode code = SupportCode.create(ViewCodes.Login, APIErrorDetailCode.GetMaxUsePaperError);
                        ErrorMessagePresenter.setCatchErrorLog(e, code.ToString(), true);
                        Log.write(e);
                        return -1;
                    }
                }
            }

            /// <summary>
            /// オフライン利用可能時間（秒）
            /// </summary>
            public long LimitTime {
                get {
                    try {
                        // There is no empty check here: a null value makes long.Parse throw, so
                        // the error is logged and 0 is returned; "3600" gives 3600.
                        return long.Parse(this.LimitTimeStr);
                    }
                    catch(Exception e) {
                        SupportCode code = SupportCode.create(ViewCodes.Login, APIErrorDetailCode.GetOfflineMaxUseTimeError);
                        ErrorMessagePresenter.setCatchErrorLog(e, code.ToString(), true);
                        Log.write(e);
                        return 0;
                    }
                }
            }

            /// <summary>
            /// "10" だけがフローティング（RegistInfo と同じ）
            /// </summary>
            public BuyTypes BuyType {
                get {
                    // This is an exact string match: null, "" and " 10" all give Standalone.
                    return this.BuyTypeStr == "10" ? BuyTypes.Floating : BuyTypes.Standalone;
                }
            }

            public bool CanBeUsed {
                get {
                    try {
                        // Boolean.Parse accepts "true" or "False" in any letter case and with
                        // surrounding spaces; "1", "yes" or null fall into the catch and give
                        // false.
                        return Boolean.Parse(this.CanBeUsedStr);
                    }
                    catch(Exception e) {
                        SupportCode code = SupportCode.create(ViewCodes.Login, APIErrorDetailCode.GetCanBeUsedError);
                        ErrorMessagePresenter.setCatchErrorLog(e, code.ToString(), true);
                        Log.write(e);
                        return false;
                    }
                }
            }
        }
    }
}
