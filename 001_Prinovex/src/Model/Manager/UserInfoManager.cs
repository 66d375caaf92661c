/*
 * Keeps the single process-wide user and license state: server registration and login, the
 * offline-use allowance, display colors, stamp and locale settings, and their persistence in a
 * local license file. At startup LoadAsync reads that file into the fields and then logs in. A
 * successful registration or login writes the file back through saveLocalInfo. The file is a
 * three-byte header followed by AES-encrypted JSON of the DataMember properties, and reading also
 * accepts a file without that header as plain JSON. CheckAppVersion fills the running version that
 * the login version check compares against.
 */
using Prinovex.Core.Config;
using Prinovex.Core.Net;
using Prinovex.Core.Net.Request;
using Prinovex.Core.Net.Response;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Frame.Support.ErrorMessage.Presenter;
using Prinovex.Model.Events;
using SydeNex;
using Prism.Events;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Prinovex.Model.Manager
{
    [System.Runtime.Serialization.DataContractAttribute]
    public class UserInfoManager
    {
        /// <summary>
        /// Created eagerly with the private constructor; Instance returns this one object, so every
        /// caller shares its state.
        /// </summary>
        private static UserInfoManager _instance = new UserInfoManager();
        // 利用状況
        [IgnoreDataMember]
        public BuyTypes BuyType { get; set; } = BuyTypes.Unknown;
        /// <summary>
        /// Starts true and is cleared only by LoginAsync, when the server's available version is
        /// lower than the running one. While it is false, registToServer reports VersionError even
        /// after a successful registration.
        /// </summary>
        [IgnoreDataMember]
        public bool versionAvailable { get; private set; } = true;

        /// <summary>
        /// Gives UserData a non-null value before any load or login fills it.
        /// </summary>
        private UserInfoManager()
        {
            this.UserData = new Prinovex.Core.Net.Response.LoginInfo.UserData();
        }

        /// <summary>
        /// Sends the license, MAC address, sub code and mail address to the server and maps the
        /// outcome to a RegistStatus. Error text is shown through ErrorMessagePresenter before a
        /// failure status is returned.
        /// </summary>
        public async Task<RegistStatus> registToServer(string license, string mac, string sub, string mailaddress)
        {
            var regist_param = new RegistParam() { License = license, MacAddress = mac, SubCode = sub, MailAddress = mailaddress };
            var (code, data) = await ServerAPI.RegistAsync(regist_param);
            switch (code)
            {
                case ResultCode.FailedInServer:
                    return RegistStatus.FailedWithNetworkError;
                case ResultCode.Not_Changed:
                case ResultCode.Not_Found:
                    var view_code = ViewCodes.License;
                    SupportCode supportCode;
                    string message;
                    // The server's Message is read as a numeric error code. Null or non-numeric
                    // text falls back to 500, which takes the default branch.
                    if (!int.TryParse(data?.Message, out int error_code))
                    {
                        error_code = 500;
                    }
                    switch (error_code)
                    {
                        case 300:
                            supportCode = SupportCode.create(view_code, APIErrorDetailCode.account_pass_not_matching);
                            message = (string)Application.Current.FindResource("fail_account");
                            break;
                        case 301:
                            supportCode = SupportCode.create(view_code, NetworkErrorDetailCode.p_access_not_right);
                            message = (string)Application.Current.FindResource("not_right_access");
                            break;
                        case 302:
                            supportCode = SupportCode.create(view_code, NetworkErrorDetailCode.p_url_not_right);
                            message = (string)Application.Current.FindResource("not_right_url");
                            break;
                        case 400:
                            supportCode = SupportCode.create(view_code, NetworkErrorDetailCode.p_request_not_right);
                            message = (string)Application.Current.FindResource("not_right_request");
                            break;
                        case 404:
                            supportCode = SupportCode.create(view_code, NetworkErrorDetailCode.p_not_access);
                            message = (string)Application.Current.FindResource("not_access");
                            break;
                        case 406:
                            supportCode = SupportCode.create(view_code, NetworkErrorDetailCode.p_not_parameter);
                            message = (string)Application.Current.FindResource("not_parameter");
                            break;
                        case 409:
                            supportCode = SupportCode.create(view_code, APIErrorDetailCode.account_license_not_matching);
                            message = (string)Application.Current.FindResource("invalid_license");
                            break;
                        default:
                            supportCode = SupportCode.create(view_code, NetworkErrorDetailCode.p_det_err);
                            message = (string)Application.Current.FindResource("problem");
                            break;
                    }
                    // If either the support code or the resource text is null, no message is shown
                    // and registration simply fails.
                    if (supportCode == null || message == null)
                    {
                        return RegistStatus.Failed;
                    }
                    ErrorMessagePresenter.setErrorMessage(supportCode.ToString(), message);
                    // Not_Found asks the caller to show the error dialog, while Not_Changed
                    // reports Failed with the message already set.
                    return code == ResultCode.Not_Found ? RegistStatus.ShowErrorDialog : RegistStatus.Failed;
                case ResultCode.Already_Reported:
                    // When runConfirm returns false, the registration is resent with
                    // RegistForceAsync. Its code and data replace the earlier ones and are checked
                    // below like any other result.
                    if (!ConfirmPresenter.runConfirm((string)Application.Current.FindResource("registered_licensecode"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, false))
                    {
                        // -> force_regist 上書き
                        (code, data) = await ServerAPI.RegistForceAsync(regist_param);
                    }
                    else
                    {
                        // -> Viewを抜ける
                        return RegistStatus.ViewClose;
                    }
                    break;
            }

            // This point is reached for success codes, for codes the switch does not name, and
            // after a forced registration. An empty mail address is reported as a missing
            // parameter rather than as a network error.
            if (!code.isSuccess() || data == null)
            {
                if (string.IsNullOrEmpty(mailaddress))
                {
                    SupportCode supportCode = SupportCode.create(ViewCodes.License, NetworkErrorDetailCode.p_not_parameter);
                    ErrorMessagePresenter.setErrorMessage(supportCode.ToString(), (string)Application.Current.FindResource("mail_address_is_not_filled_in"));
                }
                else
                {
                    SupportCode supportCode = SupportCode.create(ViewCodes.License, NetworkErrorDetailCode.p_network_err);
                    ErrorMessagePresenter.setErrorMessage(supportCode.ToString(), (string)Application.Current.FindResource("not_right_request2network_error"));
                }
                return RegistStatus.Failed;
            }

            // ライセンスハッシュをセーブする
            Hash = data.Hash;
            // A new registration resets colors, offline count, stamp status and locale to defaults
            // before saving. These are the same string and ID pairs that the color getters restore
            // when parsing fails, for example Prev #0000FF with ID 7.
            PrevColorStr = "#0000FF";
            PrevColorID = "7";
            PostColorStr = "#FF3333";
            PostColorID = "0";
            BaseColorStr = "#000000";
            BaseColorID = "0";
            OfflineCount = 0;
            StampStatus = Model.Manager.StampStatus.None;
            LocaleNo = -1;
            LocaleStr = "LocaleStr";

            BuyType = data.BuyType;
            // BuyType is persisted through BuyTypeStr, so it must be set before the save.
            saveLocalInfo();

            return versionAvailable ? RegistStatus.Success : RegistStatus.VersionError;
        }

        public async Task<ResultCode> LoadAsync()
        {
            // A missing or unreadable local file ends the load without contacting the server. In
            // that case OnlineStatus is set true and the local code, for example
            // Local_LicFile_Not_Found, is returned.
            var code = LoadLocalInfo();
            if (!code.isSuccess())
            {
                OnlineStatus = true;
                return code;
            }
            return await LoginAsync();
        }

        private async Task<ResultCode> LoginAsync()
        {
            var (code, data) = await ServerAPI.LoginAsync();
            if (code.isSuccess() && data != null)
            {
                Console.WriteLine("LoginAsync > Success");
                OnlineStatus = true;
                // LimitDate records this login as whole seconds counted from DateTime.MinValue in
                // local time; runnableApp later measures offline time from it.
                LimitDate = (long)new TimeSpan(DateTime.Now.Ticks).TotalSeconds;
                Trace.WriteLine($"利用可能時間の保存: {LimitDate}");
                UserData = data;
                try
                {
                    // NowVersion is set only in CheckAppVersion, so this comparison depends on
                    // that having run first. A lower available version returns Available_Version
                    // before the file is saved or the login event is published. A malformed
                    // version string is only printed, and login continues.
                    if (!string.IsNullOrEmpty(UserData.AvailableVersion) && Version.Parse(UserData.AvailableVersion) < NowVersion)
                    {
                        versionAvailable = false;
                        return ResultCode.Available_Version;
                    }
                }
                catch (Exception error)
                {
                    Console.WriteLine("Version取得エラー: " + error);
                }
                // The save and publish happen before the floating-license check, so a user over
                // the instance limit still has the new login data written to disk.
                saveLocalInfo();
                // ログイン成功時AadEventAggregator
                IEventAggregator eventAggregator = CommonServiceLocator.ServiceLocatorExtensions.TryResolve<IEventAggregator>(CommonServiceLocator.ServiceLocator.Current);
                // TryResolve gives null when no aggregator is registered, and the null-conditional
                // call then skips the publish.
                eventAggregator?.GetEvent<LoggedInEvent>().Publish();

                try
                {
                    // A floating license with CanBeUsed false returns Exceed_Instance_Count. Any
                    // exception in this check is ignored, and the login counts as Success.
                    if (UserData.BuyType == BuyTypes.Floating && !UserData.CanBeUsed)
                    {
                        return ResultCode.Exceed_Instance_Count;
                    }
                }
                catch (Exception) { }
                return ResultCode.Success;
            }
            else
            {
                // Only FailedInServer falls back to offline use. If runnableApp allows it, the
                // login event is published and Success is returned while OnlineStatus stays false.
                if (code == ResultCode.FailedInServer)
                {
                    OnlineStatus = false;
                    if (runnableApp())
                    {
                        // approach to logged_in
                        IEventAggregator eventAggregator = CommonServiceLocator.ServiceLocatorExtensions.TryResolve<IEventAggregator>(CommonServiceLocator.ServiceLocator.Current);
                        eventAggregator?.GetEvent<LoggedInEvent>().Publish();
                        return ResultCode.Success;

                    }
                    else
                    {
                        return ResultCode.FailedInServer;
                    }
                }
            }
            // Every other failure code returns with OnlineStatus set true.
            OnlineStatus = true;
            return code;
        }

        /// <summary>
        /// Overwrites the license file. The header bytes are written unencrypted first, and then
        /// this object is written as JSON through an AES CryptoStream. getPrinovexReadStream
        /// recognizes the same header when loading. Errors are logged and shown, not thrown.
        /// </summary>
        public void saveLocalInfo()
        {
            var path_license = ConfigPath.ConfigDir;
            var part = ConfigPath.getLicenceFilePath();

            try
            {
                using (var fout = new FileStream(part, FileMode.Create, FileAccess.Write))
                {
                    // 複合用先頭ヘッダ
                    var heder = new byte[3] { 77, 73, 73 };
                    fout.Write(heder, 0, heder.Length);

                    // The using blocks dispose the writer before the CryptoStream, which flushes
                    // the final padded block before the file is closed.
                    using (var encryptor = createCryptor(true))
                    using (var cs = getPrinovexWriteStream(fout, encryptor))
                    using (var sw = new StreamWriter(cs))
                    {
                        sw.WriteLine(this.convertToJson());
                    }
                }
            }
            catch (Exception error)
            {
                Log.write(error);
                SupportCode supportCode = SupportCode.Create(ViewCodes.Another, EnvironmentDetailCode.p_save_local_info);
                ErrorMessagePresenter.setCatchErrorLog(error, supportCode.ToString());
            }
        }

        /// <summary>
        /// Returns an empty string when offline or when no newer version exists. It returns the
        /// running version's text when the latest version could not be fetched, and the latest
        /// version's text when that one is higher.
        /// </summary>
        public async Task<string> CheckAppVersion()
        {
            if (!UserInfoManager.Instance.OnlineStatus)
            {
                return "";
            }
            if (NowVersion == null)
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                NowVersion = assembly.GetName().Version;
            }

            // Both versions are cached after the first successful lookup, so the server is asked
            // again only while LatestVersion is still null.
            if (LatestVersion == null)
            {
                var (code, latest_version_str) = await ServerAPI.GetVersion();
                if (code.isSuccess())
                {
                    LatestVersion = new Version(latest_version_str);
                }
            }

            if (NowVersion == null)
            {
                return "";
            }

            if (LatestVersion == null)
            {
                return NowVersion.ToString();
            }

            return LatestVersion > NowVersion ? LatestVersion.ToString() : "";
        }

        public async Task<LicenseInfo> getLicenseFromHash()
        {
            var (_, license_info) = await ServerAPI.getLicenseAndSub();
            return license_info;
        }

        #region Static API
        public static UserInfoManager Instance { get { return _instance; } }
        #endregion

        #region Property for SAVE
        // 最終ログイン
        [System.Runtime.Serialization.DataMemberAttribute(Name = "userdata")]
        public Prinovex.Core.Net.Response.LoginInfo.UserData UserData { get; set; }
        /// <summary>
        /// Comes from registration. loadFile rejects a file without it, and ClearLicence empties
        /// it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "hash")]
        public string Hash { get; private set; }
        /// <summary>
        /// Holds the time of the last successful online login, in seconds from DateTime.MinValue;
        /// runnableApp subtracts it from the current time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "limitdate")]
        public long LimitDate { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Name = "prevcolor")]
        public string PrevColorStr { get; private set; }
        [System.Runtime.Serialization.IgnoreDataMember]
        public System.Windows.Media.Color PrevColor
        {
            // Parses the stored string. If the string is null or not a color, the error is logged,
            // the default string and ID are restored and the fallback color is returned.
            get
            {
                try
                {
                    var color = System.Windows.Media.ColorConverter.ConvertFromString(PrevColorStr);
                    return (System.Windows.Media.Color)color;
                }
                catch (Exception error)
                {
                    Log.write(error);
                    PrevColorID = "7";
                    PrevColorStr = "#0000FF";
                    return new System.Windows.Media.Color() { R = 0, G = 0, B = 255 };
                }
            }
            // WPF Color.ToString gives a #AARRGGBB string, which is stored only when it differs
            // from the current one.
            set
            {
                var str = value.ToString();
                if (PrevColorStr == str)
                {
                    return;
                }
                PrevColorStr = str;
            }
        }
        /// <summary>
        /// Stored alongside the color string and not derived from it; loadFile requires both to be
        /// non-empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "prevcolorid")]
        public string PrevColorID { get; set; }

        private RGB _prev_color_rgb;
        public RGB PrevColorRGB
        {
            get
            {
                // Each component reads PrevColor, so the string is parsed three times. The same
                // field is updated and returned on every call.
                _prev_color_rgb.r = PrevColor.R;
                _prev_color_rgb.g = PrevColor.G;
                _prev_color_rgb.b = PrevColor.B;
                return _prev_color_rgb;
            }
        }

        [DataMember(Name = "postcolor")]
        public string PostColorStr { get; private set; }
        [IgnoreDataMember]
        public System.Windows.Media.Color PostColor
        {
            // Uses the same parsing and fallback as PrevColor, restoring #FF3333 with ID 0.
            get
            {
                try
                {
                    var color = System.Windows.Media.ColorConverter.ConvertFromString(PostColorStr);
                    return (System.Windows.Media.Color)color;
                }
                catch (Exception error)
                {
                    Log.write(error);
                    PostColorID = "0";
                    PostColorStr = "#FF3333";
                    return new System.Windows.Media.Color() { R = 255, G = 51, B = 51 };
                }
            }
            // Stores the #AARRGGBB text only when it changes.
            set
            {
                var str = value.ToString();
                if (PostColorStr == str)
                {
                    return;
                }
                PostColorStr = str;
            }
        }
        [DataMember(Name = "postcolorid")]
        public string PostColorID { get; set; }

        private RGB _post_color_rgb;
        public RGB PostColorRGB
        {
            get
            {
                // Reads PostColor once per component into a reused field.
                _post_color_rgb.r = PostColor.R;
                _post_color_rgb.g = PostColor.G;
                _post_color_rgb.b = PostColor.B;
                return _post_color_rgb;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "basecolor")]
        public string BaseColorStr { get; private set; }
        [IgnoreDataMember]
        public System.Windows.Media.Color BaseColor
        {
            // Uses the same pattern again, restoring #000000 with ID 0.
            get
            {
                try
                {
                    var color = System.Windows.Media.ColorConverter.ConvertFromString(BaseColorStr);
                    return (System.Windows.Media.Color)color;
                }
                catch (Exception error)
                {
                    Log.write(error);
                    BaseColorID = "0";
                    BaseColorStr = "#000000";
                    return new System.Windows.Media.Color() { R = 0, G = 0, B = 0 };
                }
            }
            set
            {
                var str = value.ToString();
                if (BaseColorStr == str)
                {
                    return;
                }
                BaseColorStr = str;
            }
        }
        [System.Runtime.Serialization.DataMemberAttribute(Name = "basecolorid")]
        public string BaseColorID { get; set; }
        private double _base_color_value;
        public double BaseColorValue
        {
            get
            {
                // Only the red channel counts: value = 1 - R/255, so R 0 gives 1.0, R 51 gives 0.8
                // and R 255 gives 0.0.
                _base_color_value = 1.0 - (double)BaseColor.R / 255.0;
                return _base_color_value;
            }
        }

        [IgnoreDataMember]
        public ColorInfo ColorForEngine
        {
            get
            {
                // Builds a new ColorInfo on each read from the current colors, with org_alpha
                // taken from BaseColorValue.
                return new ColorInfo()
                {
                    prev = PrevColorRGB,
                    post = PostColorRGB,
                    org_alpha = BaseColorValue
                };
            }
        }

        [DataMember(Name = "offline_count")]
        public int OfflineCount { set; get; }
        [DataMember(Name = "stamp_status")]
        public StampStatus StampStatus { set; get; }
        [DataMember(Name = "locale_no")]
        public int LocaleNo { set; get; }
        [DataMember(Name = "locale_str")]
        public string LocaleStr { set; get; }

        /// <summary>
        /// BuyType itself is skipped by the serializer, so it is saved and restored through this
        /// string of its numeric value, for example "2". Null or non-numeric text maps to Unknown.
        /// </summary>
        [DataMember(Name = "buytype_str")]
        public string BuyTypeStr
        {
            get
            {
                return $"{(int)BuyType}";
            }
            set
            {
                try
                {
                    BuyType = (BuyTypes)int.Parse(value);
                }
                catch (Exception)
                {
                    BuyType = BuyTypes.Unknown;
                }
            }
        }

        #endregion

        #region Property On Memory
        /// <summary>
        /// Without DataMember these values are not written to the license file; StockTime is filled
        /// by runnableApp.
        /// </summary>
        public bool OnlineStatus { get; set; }
        public long StockTime { get; set; } // オフライン利用の残り秒数
        #endregion

        #region Property No Save
        [IgnoreDataMember]
        private Version NowVersion { get; set; }
        [IgnoreDataMember]
        private Version LatestVersion { get; set; }
        #endregion

        #region クラスのメソッド

        /// <summary>
        /// Allows offline use while the seconds since LimitDate do not exceed UserData.LimitTime,
        /// storing the remainder in StockTime. For example, LimitDate 1000, now 1500 and LimitTime
        /// 800 leave 300 and return true; now 2000 returns false without touching StockTime. Any
        /// exception is reported and counts as not runnable.
        /// </summary>
        private bool runnableApp()
        {
            try
            {
                TimeSpan d = new TimeSpan(DateTime.Now.Ticks);
                long current = (long)d.TotalSeconds;
                long limit = LimitDate;
                Trace.WriteLine($"オフライン利用残り時間：{ limit }");
                if ((current - limit) > UserData.LimitTime)
                {
                    return false;
                }
                StockTime = UserData.LimitTime - (current - limit);
                Trace.WriteLine($"オフライン利用残り時間：{ StockTime }");
            }
            catch (Exception error)
            {
                SupportCode supportCode = SupportCode.Create(ViewCodes.Another, EnvironmentDetailCode.p_convert_time);
                ErrorMessagePresenter.setCatchErrorLog(error, supportCode.ToString());
                Log.write(error);
                return false;
            }
            return true;
        }

        private ResultCode LoadLocalInfo()
        {
            var path = ConfigPath.getLicenceFilePath();
            // A missing file is reported by code without any error dialog; problems inside the
            // file show one through LoadInner.
            if (!File.Exists(path))
            {
                return ResultCode.Local_LicFile_Not_Found;
            }
            return LoadInner(path, showErrorDialog: true);
        }

        /// <summary>
        /// Any exception while opening, decrypting or parsing gives LicenseFormatError. Content
        /// that loadFile rejects gives Local_Unknown_Error instead.
        /// </summary>
        private ResultCode LoadInner(string path, bool showErrorDialog)
        {
            try
            {
                using (var fin = new FileStream(path, FileMode.Open))
                using (var decryptor = createCryptor(false, fin))
                using (Stream stream = getPrinovexReadStream(fin, decryptor))
                {
                    // A separate instance is deserialized and its values are copied into this one
                    // by loadFile, so the shared singleton object is kept.
                    var result = JsonEx.convertFromJson<UserInfoManager>(stream);
                    if (!loadFile(result))
                    {
                        return ResultCode.Local_Unknown_Error;
                    }
                }
                return ResultCode.Success;
            }
            catch (Exception error)
            {
                if (showErrorDialog)
                {
                    SupportCode supportCode = SupportCode.Create(ViewCodes.Another, EnvironmentDetailCode.p_load_local_info);
                    ErrorMessagePresenter.setCatchErrorLog(error, supportCode.ToString());
                    Log.write(error);
                }
            }
            return ResultCode.LicenseFormatError;
        }

        public void ClearLicence()
        {
            try
            {
                // Deleting an absent file does not throw, so Hash is still cleared in that case.
                File.Delete(ConfigPath.getLicenceFilePath());
                Hash = string.Empty;
            }
            catch (Exception error)
            {
                Log.write(error);
            }
        }

        /// <summary>
        /// Copies fields one by one, and the first empty required value stops the copy with false.
        /// Values already copied stay, so an empty PrevColorID, for example, leaves UserData, Hash
        /// and PrevColorStr replaced. LimitDate and the fields after it are not checked.
        /// </summary>
        private bool loadFile(UserInfoManager result)
        {
            if (result.UserData == null)
            {
                return false;
            }
            else
            {
                UserData = result.UserData;
            }
            if (string.IsNullOrEmpty(result.Hash))
            {
                return false;
            }
            Hash = result.Hash;
            if (string.IsNullOrEmpty(result.PrevColorStr))
            {
                return false;
            }
            PrevColorStr = result.PrevColorStr;
            if (string.IsNullOrEmpty(result.PrevColorID))
            {
                return false;
            }
            PrevColorID = result.PrevColorID;
            if (string.IsNullOrEmpty(result.PostColorStr))
            {
                return false;
            }
            PostColorStr = result.PostColorStr;
            if (string.IsNullOrEmpty(result.PostColorID))
            {
                return false;
            }
            PostColorID = result.PostColorID;
            if (string.IsNullOrEmpty(result.BaseColorStr))
            {
                return false;
            }
            BaseColorStr = result.BaseColorStr;
            if (string.IsNullOrEmpty(result.BaseColorID))
            {
                return false;
            }
            BaseColorID = result.BaseColorID;

            Trace.WriteLine($"オフライン期限: {result.LimitDate}");
            LimitDate = result.LimitDate;
            OfflineCount = result.OfflineCount;
            StampStatus = result.StampStatus;

            LocaleNo = result.LocaleNo;
            LocaleStr = result.LocaleStr;

            BuyType = result.BuyType;
            return true;
        }
        #endregion

        #region 暗号化まわり
        private enum CryptoType
        {
            None = 0,
            MiiCrypto = 1,
            Mi2Crypto = 2,
        }

        /// <summary>
        /// Reads the first three bytes and names the header kind by comparing them with two
        /// patterns that differ only in the third byte. On a match the stream is rewound to 0;
        /// otherwise it stays after the bytes read.
        /// </summary>
        private CryptoType getPrinovexCryptoType(FileStream fin)
        {
            var part = new byte[3];

            if (fin != null && fin.Read(part, 0, 3) == 3)
            {
                if (part[0] == 77 && part[1] == 73 && part[2] == 73)
                {
                    fin.Seek(0, SeekOrigin.Begin);
                    return CryptoType.MiiCrypto;
                }
                else if (part[0] == 77 && part[1] == 73 && part[2] == 50)
                {
                    fin.Seek(0, SeekOrigin.Begin);
                    return CryptoType.Mi2Crypto;
                }
            }
            return CryptoType.None;
        }

        /// <summary>
        /// ヘッドからCryptoStreamを作成
        /// </summary>
        /// <param name="fin"></param>
        /// <param name="decryptor"></param>
        /// <returns></returns>
        private Stream getPrinovexReadStream(FileStream fin, ICryptoTransform decryptor)
        {
            var part = new byte[3];
            // On a matching header the stream is left just after it, so the CryptoStream decrypts
            // only the encrypted body. Any other start rewinds to 0 and returns the file itself,
            // which is then read as plain JSON.
            if (fin.Read(part, 0, 3) == 3)
            {
                // Miidel先頭
                if (part[0] == 77 && part[1] == 73 && part[2] == 73)
                {
                    return new CryptoStream(fin, decryptor, CryptoStreamMode.Read);
                }
            }
            fin.Seek(0, SeekOrigin.Begin);
            return fin;
        }

        /// <summary>
        /// ヘッドからCryptoStreamを作成
        /// </summary>
        /// <param name="fout"></param>
        /// <param name="encryptor"></param>
        /// <returns></returns>
        private Stream getPrinovexWriteStream(FileStream fout, ICryptoTransform encryptor)
        {
            // The caller writes the header before this stream, so only the JSON body passes
            // through the encryptor.
            return new CryptoStream(fout, encryptor, CryptoStreamMode.Write);
        }

        /// <summary>
        /// WindowsのプロダクトIDをレジストリから取得
        /// </summary>
        /// <returns></returns>
        private string getWindowsProductId()
        {
            string productId = "";
            // Reads from the 64-bit view of HKLM. An absent subkey leaves the empty string, and
            // hyphens are removed from the result.
            using (var key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
            using (var sub_key = key.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion", false))
            {
                if (sub_key != null)
                {
                    productId = (string)sub_key.GetValue("ProductId");
                }
            };
            return productId.Replace("-", "");
        }

        /// <summary>
        /// prinovex_licence形式の暗号クラスを生成
        /// </summary>
        /// <param name="encrypt"></param>
        /// <param name="fin"></param>
        /// <returns></returns>
        private ICryptoTransform createCryptor(bool encrypt, FileStream fin = null)
        {
            // Key and IV come from hashing fixed strings. SHA-256 yields the 32 bytes that a
            // 256-bit AES key needs, and MD5 yields the 16 bytes of one 128-bit block. Every call
            // therefore builds the same pair, so a file written with the encryptor reads back with
            // the decryptor.
            var current_key = "prinovex_licence_key";
            var current_iv = "prinovex_licence_iv";

            var current_key_bytes = Encoding.UTF8.GetBytes(current_key);
            var current_key_hash = SHA256.Create().ComputeHash(current_key_bytes);
            var current_iv_bytes = Encoding.UTF8.GetBytes(current_iv);
            var current_iv_hash = MD5.Create().ComputeHash(current_iv_bytes);

            AesCryptoServiceProvider provider = new AesCryptoServiceProvider()
            {
                BlockSize = 128,
                KeySize = 256,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                Key = current_key_hash,
                IV = current_iv_hash
            };
            if (encrypt)
            {
                return provider.CreateEncryptor();
            }
            else
            {
                return provider.CreateDecryptor();
            }
        }

        #endregion
    }
}
