/*
 * Wraps the server's HTTP API as static async methods, each building a query string of "ptype" and
 * "action" plus arguments such as the stored user hash and app version. Most methods send it
 * through GetAsync, which hands a request lambda to Request, and pass the returned JObject to a
 * matching Parse method. That method maps the body's "code" and "data" fields onto a ResultCode
 * and a data object. A few methods instead call HttpConnEx.ResponseJsonObject with a URL constant
 * and return its result directly. The static constructor resolves the app version through the
 * service locator, so that service must be registered before the class is first touched.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Prinovex.Core.Net.Request;
using Prinovex.Core.Net.Response;
using Prinovex.Model;
using Prinovex.Model.Data;
using Prinovex.Model.Manager;
using SydeNex;
using Newtonsoft.Json.Linq;

namespace Prinovex.Core.Net
{
    public static partial class ServerAPI
    {
        /// <summary>
        /// Parts of the default base address; they are joined only when URL.ApiOverride is null.
        /// </summary>
        private static readonly string SCHEME = "https";

        private static readonly string DOMAIN = "api.vendor.example";

        private static readonly string APP_PATH = "/v4/";

        /// <summary>
        /// Shared idle limit; the service point idle time is set one below it, to 1199.
        /// </summary>
        private const int _timeout = 1200;

        static ServerAPI()
        {
            // Read once on first use of the class and kept in a get-only property, so every later
            // request carries the same version.
            AppVersion = CommonServiceLocator.ServiceLocator.Current.GetInstance<Model.Provider.ISystemInfoProvider>().AppVersion;
            ServicePointManager.MaxServicePointIdleTime = _timeout - 1;
        }

        /// <summary>
        /// Re-evaluated on each read, so a URL.ApiOverride set later applies to clients created
        /// after that point.
        /// </summary>
        private static string BaseAddr => URL.ApiOverride ?? SCHEME + "://" + DOMAIN + APP_PATH;

        private static string AppVersion { get; }

        /// <summary>
        /// 疎通チェック
        /// </summary>
        public static async Task<ResultCode> ping()
        {
            // The response body is discarded; only the transport status is returned.
            var (status, _) = await HttpConnEx.ResponseJsonObject<CodeOnlyInfo>(URL.Ping);
            return status;
        }

        /// <summary>
        /// 疎通チェック
        /// </summary>
        public static async Task<ResultCode> Ping()
        {
            // The body is read as a JObject but not inspected, so a reachable server that answers
            // 200 counts as success whatever its JSON "code" says.
            var (status, _) = await GetAsync<JObject>("?ptype=check&action=ping", System.Net.HttpStatusCode.OK);
            System.Diagnostics.Trace.WriteLine(string.Format("Ping > {0}", status));
            return status;
        }

        /// <summary>
        /// ログイン （認証チェック）
        /// </summary>
        public static async Task<(ResultCode state, LoginInfo.UserData data)> LoginAsync()
        {
            // The hash and version are concatenated into the query without encoding.
            var (status, info) = await GetAsync<JObject>("?ptype=login&action=auth&hash=" + UserInfoManager.Instance.Hash + "&ver=" + AppVersion, System.Net.HttpStatusCode.OK);

            if (!status.isSuccess())
            {
                return (status, null);
            }

            // A transport failure returns early above, so parsing only sees bodies from successful
            // requests.
            return ParseLoginResponse(info);
        }

        /// <summary>
        /// Checks in order: a null body gives ERROR_JSON, a numeric "code" other than 200 is logged
        /// and gives ERROR_SERVER, and a missing or non-numeric code or a non-object "data" gives
        /// ERROR_FAULT.
        /// </summary>
        private static (ResultCode state, LoginInfo.UserData data) ParseLoginResponse(JObject obj)
        {
            if (obj == null)
            {
                return (ResultCode.ERROR_JSON, null);
            }

            // ToString on the token lets both 200 and "200" in the JSON parse to the same integer.
            if (obj.TryGetValue("code", out var code) && int.TryParse(code.ToString(), out var intCode))
            {
                if(intCode != 200)
                {
                    SydeNex.Log.writeToFile("[" + DateTime.Now + "] " + "ログインリクエストエラー : " + intCode, true);
                    return (ResultCode.ERROR_SERVER, null);
                }
                if (obj.TryGetValue("data", out var data) && data is JObject info)
                {
                    // All ten keys must be present; for example, a 200 response without
                    // "can_be_used" yields ERROR_FAULT and no user data.
                    if (!info.TryGetValue("name", out var name)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("license", out var licenseCode)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("sub", out var subCode)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("dcount", out var dCount)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("ucount", out var uCount)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("maxcount", out var maxCount)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("limittime", out var limitTime)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("available_version", out var maxVer)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("buy_type", out var buyType)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("can_be_used", out var canBeUsed)) return (ResultCode.ERROR_FAULT, null);

                    // Every field is copied as raw text; converting the counts and times to
                    // numbers is left to UserData.
                    var user = new LoginInfo.UserData
                    {
                        Name = name.ToString(),
                        LicenseCode = licenseCode.ToString(),
                        SubCode = subCode.ToString(),
                        AvailableVersion = maxVer.ToString(),
                        DeviceCountStr = dCount.ToString(),
                        UserCountStr = uCount.ToString(),
                        MaxCountStr = maxCount.ToString(),
                        LimitTimeStr = limitTime.ToString(),
                        BuyTypeStr = buyType.ToString(),
                        CanBeUsedStr = canBeUsed.ToString(),
                    };
                    return (ResultCode.SUCCESS, user);
                }
            }

            return (ResultCode.ERROR_FAULT, null);
        }

        /// <summary>
        /// 登録
        /// </summary>
        public static async Task<(ResultCode state, RegistInfo.RegistData data)> RegistAsync(RegistParam regist_param)
        {
            try
            {
                string params_api = "?ptype=login&action=registid&license=" + regist_param.License
                                                                            + "&mac=" + regist_param.MacAddress;

                // An empty sub code is sent as "001", and the mail parameter is added only when an
                // address is given.
                var strSub = (regist_param.SubCode.empty()) ? "001" : regist_param.SubCode;
                params_api = params_api + "&sub=" + strSub;

                if (regist_param.MailAddress.empty() == false)
                {
                    params_api = params_api + "&mail=" + regist_param.MailAddress;
                }

                // Any exception in building or sending the request, including a null argument,
                // ends in the catch below as ERROR_JSON.
                var (status, regist_info) = await GetAsync<JObject>(params_api, System.Net.HttpStatusCode.OK);

                if (!status.isSuccess())
                {
                    return (status, null);
                }

                return ParseRegistResponse(regist_info);
            }
            catch (Exception)
            {
                return (ResultCode.ERROR_JSON, null);
            }
        }

        /// <summary>
        /// Shared by RegistAsync and RegistForceAsync. A non-200 code returns data whose Message
        /// holds the code text: 412 gives ERROR_LICENSE, 500 and above give ERROR_CONNECTION, and
        /// anything else is logged as ERROR_SERVER, so 503 yields ERROR_CONNECTION with Message
        /// "503".
        /// </summary>
        private static (ResultCode state, RegistInfo.RegistData data) ParseRegistResponse(JObject obj)
        {
            if (obj == null)
            {
                return (ResultCode.ERROR_JSON, null);
            }

            if (obj.TryGetValue("code", out var code) && int.TryParse(code.ToString(), out var intCode))
            {
                if (intCode != 200)
                {
                    var errorData = new RegistInfo.RegistData
                    {
                        Message = string.Format("{0}", intCode),
                    };
                    if (intCode == 412)
                    {
                        //ライセンスエラー
                        return (ResultCode.ERROR_LICENSE, errorData);
                    }
                    else if (intCode >= 500)
                    {
                        //サーバーエラー
                        return (ResultCode.ERROR_CONNECTION, errorData);
                    }
                    //その他エラー
                    SydeNex.Log.writeToFile("[" + DateTime.Now + "] " + "登録リクエストエラー : " + intCode, true);
                    return (ResultCode.ERROR_SERVER, errorData);
                }
                // A 200 response needs "hash", "buy_type" and "can_be_used" inside "data"; a
                // missing key returns ERROR_FAULT with null data instead of errorData.
                if (obj.TryGetValue("data", out var data) && data is JObject info)
                {
                    if (!info.TryGetValue("hash", out var hash)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("buy_type", out var buyType)) return (ResultCode.ERROR_FAULT, null);
                    if (!info.TryGetValue("can_be_used", out var canBeUsed)) return (ResultCode.ERROR_FAULT, null);

                    var regist = new RegistInfo.RegistData
                    {
                        Hash = hash.ToString(),
                        BuyTypeStr = buyType.ToString(),
                        CanBeUsedStr = canBeUsed.ToString(),
                    };
                    return (ResultCode.SUCCESS, regist);
                }
            }

            return (ResultCode.ERROR_FAULT, null);
        }

        /// <summary>
        /// 登録
        /// </summary>
        public static async Task<(ResultCode state, RegistInfo.RegistData data)> RegistForceAsync(RegistParam regist_param)
        {
            // Builds the same query as RegistAsync with action "regist_force", but with no
            // try/catch, so exceptions reach the caller.
            string params_api = "?ptype=login&action=regist_force&license=" + regist_param.License
                                                                            + "&mac=" + regist_param.MacAddress;

            var strSub = (regist_param.SubCode.empty()) ? "001" : regist_param.SubCode;
            params_api = params_api + "&sub=" + strSub;

            if (regist_param.MailAddress.empty() == false)
            {
                params_api = params_api + "&mail=" + regist_param.MailAddress;
            }

            var (status, regist_info) = await GetAsync<JObject>(params_api, System.Net.HttpStatusCode.OK);
            
            if (!status.isSuccess())
            {
                return (status, null);
            }

            return ParseRegistResponse(regist_info);
        }

        /// <summary>
        /// 登録解除
        /// </summary>
        public static async Task<Tuple<ResultCode, CodeOnlyInfo>> unregist()
        {
            // The stored hash is appended to URL.UnRegist, and the HttpConnEx tuple is returned
            // unchanged.
            return await HttpConnEx.ResponseJsonObject<CodeOnlyInfo>(URL.UnRegist + "&hash=" + UserInfoManager.Instance.Hash);
        }

        /// <summary>
        /// ハートビート
        /// </summary>
        public static async Task<(ResultCode state, bool online)> HeartBeat()
        {
            // Uses the same hash and version query as login; the result separates transport
            // success from whether the server reports the session online.
            var (status, obj) = await GetAsync<JObject>("?ptype=login&action=heartbeat&hash=" + UserInfoManager.Instance.Hash + "&ver=" + AppVersion, System.Net.HttpStatusCode.OK);

            if (!status.isSuccess())
            {
                return (status, false);
            }

            if (obj == null)
            {
                return (ResultCode.ERROR_JSON, false);
            }

            // A present "code" always gives SUCCESS, with online true only when it parses to 200;
            // "401" or a non-numeric value gives (SUCCESS, false), and a missing code gives
            // ERROR_FAULT.
            if (obj.TryGetValue("code", out var code))
            {
                if (!int.TryParse(code.ToString(), out var intCode))
                {
                    return (ResultCode.SUCCESS, false);
                }

                return (ResultCode.SUCCESS, intCode == 200);
            }

            return (ResultCode.ERROR_FAULT, false);
        }

        /// <summary>
        /// アプリケーション終了通知
        /// </summary>
        public static async Task<ResultCode> NotifyAppTerminate()
        {
            try
            {
                // Without a hash no request is sent.
                if (string.IsNullOrEmpty(Model.Manager.UserInfoManager.Instance.Hash))
                {
                    // 通知先が不明の場合はエラー
                    return ResultCode.ERROR_NODATA;
                }

                // Only the status is returned; the body is ignored.
                var (status, obj) = await GetAsync<JObject>("?ptype=login&action=app_finished&hash=" + Model.Manager.UserInfoManager.Instance.Hash + "&ver=" + AppVersion, System.Net.HttpStatusCode.OK);

                return status;
            }
            catch (Exception)
            {
                // An exception during the notice is reported as SUCCESS.
                return ResultCode.SUCCESS;
            }
        }

        /// <summary>
        /// 来館経路数値更新要求
        /// </summary>
        public static async Task<(ResultCode state, CountInfo.CountData data)> countUp(string license_code, string sub_code, int count, string date)
        {
            // The count is formatted as an integer and the date string is sent as given, both
            // unencoded.
            var (status, obj) = await GetAsync<JObject>($"?ptype=count&action=countup&license={license_code}&sub={sub_code}&hash={UserInfoManager.Instance.Hash}&count={count}&date={date}", System.Net.HttpStatusCode.OK);

            if (!status.isSuccess())
            {
                return (status, null);
            }

            return ParseCountUpResponse(obj);
        }

        /// <summary>
        /// Unlike the login and register parsers, this one never reads "code"; any body whose
        /// "data" object has both "dcount" and "ucount" counts as success.
        /// </summary>
        private static (ResultCode state, CountInfo.CountData data) ParseCountUpResponse(JObject obj)
        {
            if (obj == null)
            {
                return (ResultCode.ERROR_JSON, null);
            }

            if (obj.TryGetValue("data", out var data) && data is JObject info)
            {
                if (!info.TryGetValue("dcount", out var dCount)) return (ResultCode.ERROR_FAULT, null);
                if (!info.TryGetValue("ucount", out var uCount)) return (ResultCode.ERROR_FAULT, null);

                var count = new CountInfo.CountData
                {
                    DeviceCountStr = dCount.ToString(),
                    UserCountStr = uCount.ToString(),
                };
                return (ResultCode.SUCCESS, count);
            }

            return (ResultCode.ERROR_FAULT, null);
        }

        /// <summary>
        /// 最新バージョン確認
        /// </summary>
        public static async Task<(ResultCode state, string nowVersion)> GetVersion(  )
        {
            var (status, obj) = await GetAsync<JObject>( "?ptype=version&action=get", System.Net.HttpStatusCode.OK );

            if( !status.isSuccess() )
            {
                // A failed request gives an empty string, but a failed parse gives null, so
                // callers need to handle both.
                return ( status, "" );
            }

            return ParseVersionResponse( obj );
        }

        private static (ResultCode state, string nowVersion) ParseVersionResponse( JObject obj )
        {
            if( obj == null )
            {
                return ( ResultCode.ERROR_JSON, null );
            }

            if( obj.TryGetValue( "data", out var data ) && data is JObject info )
            {
                if( !info.TryGetValue( "version", out var version ) ) return ( ResultCode.ERROR_FAULT, null );
                return ( ResultCode.SUCCESS, version.ToString() );
            }

            return ( ResultCode.ERROR_FAULT, null );
        }

        /// <summary>
        /// ライセンス・サブコード情報
        /// </summary>
        public static async Task<Tuple<ResultCode, LicenseInfo>> getLicenseAndSub()
        {
            // Goes through HttpConnEx with the stored hash appended to URL.GetLicenseAndSub.
            return await HttpConnEx.ResponseJsonObject<LicenseInfo>(URL.GetLicenseAndSub + "&hash=" + UserInfoManager.Instance.Hash);
        }

        /// <summary>
        /// HTTP Get
        /// </summary>
        private static async Task<(ResultCode status, T body)> GetAsync<T>(string api, params HttpStatusCode[] parsing_codes)
        {
            // The api string is a relative query, resolved against the client's base address;
            // "?ptype=version&action=get" keeps the base path and replaces only the query.
            return await Request<T>(cl => cl.GetAsync(api), parsing_codes);
        }

        /// <summary>
        /// HTTP Post
        /// </summary>
        private static async Task<(ResultCode status, T body)> Post<T>(string api, JObject jobj, params HttpStatusCode[] parsing_codes)
        {
            // The JObject is serialized to text and sent as a UTF-8 body with the application/json
            // media type.
            return await Request<T>(cl => cl.PostAsync(api, new StringContent(jobj.ToString(), Encoding.UTF8, @"application/json")), parsing_codes);
        }

        /// <summary>
        /// HTTP Put
        /// </summary>
        private static async Task<(ResultCode status, T body)> Put<T>(string api, JObject jobj, params HttpStatusCode[] parsing_codes)
        {
            return await Request<T>(cl => cl.PutAsync(api, new StringContent(jobj.ToString(), Encoding.UTF8, @"application/json")), parsing_codes);
        }

        /// <summary>
        /// コネクションクライアント生成
        /// </summary>
        private static HttpClient CreateWebClient(HttpClientHandler handler)
        {
            // The handler comes from the caller, and the base address is fixed from BaseAddr when
            // the client is created.
            var client = new HttpClient(handler);

            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(@"application/json"));
            // Adds "utf-8" as an Accept-Encoding value on every request.
            client.DefaultRequestHeaders.AcceptEncoding.Add(new System.Net.Http.Headers.StringWithQualityHeaderValue("utf-8"));
            client.BaseAddress = new Uri(BaseAddr);
            return client;
        }

        /// <summary>
        /// Numeric codes in the 900s, with SUCCESS as 0.
        /// </summary>
        public enum ERROR_CODE
        {
            SUCCESS = 0,
            NETWORK_ERROR = 900,
            JSON_PARSE_ERROR = 901,
            INCONSISTENT_DATA_ERROR = 902,
            INVALID_ID_SUPPLIED = 903,
            DEVICE_NOT_FOUND = 904,
            VALIDATION_EXCEPTION = 905
        }

    }
}
