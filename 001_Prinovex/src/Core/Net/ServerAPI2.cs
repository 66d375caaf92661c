/*
 * Wraps each server action as an async call that builds a query string on one of the URL endpoints
 * and passes it to HttpConnEx.ResponseJsonObject, which gives back a result code paired with the
 * parsed JSON object. The calls for login, unregist, countUp and getLicenseAndSub read the hash
 * from UserInfoManager.Instance at the moment they run. Every parameter value is inserted into the
 * query text as it is, with no escaping.
 */
using Prinovex.Core.Net.Request;
using Prinovex.Core.Net.Response;
using Prinovex.Model;
using Prinovex.Model.Manager;
using SydeNex;
using System;
using System.Threading.Tasks;

namespace Prinovex.Core.Net
{
    public static class ServerAPI2
    {
        public static async Task<ResultCode> ping()
        {
            // Only the result code is returned, and the parsed body is dropped.
            return (await HttpConnEx.ResponseJsonObject<CodeOnlyInfo>(URL.Ping)).Item1;
        }

        public static async Task<Tuple<ResultCode, LoginInfo>> login()
        {
            return await HttpConnEx.ResponseJsonObject<LoginInfo>($"{URL.Login}&hash={UserInfoManager.Instance.Hash}");
        }

        /// <summary>
        /// ライセンス認証
        /// </summary>
        public static async Task<Tuple<ResultCode, RegistInfo>> regist(RegistParam regist_param)
        {
            string format = $"{URL.Regist}&license={regist_param.License}&mac={regist_param.MacAddress}";
            // The sub parameter is added only when SubCode is non-empty, so an empty SubCode gives
            // just "&license=L&mac=M".
            if (!StringEx.empty(regist_param.SubCode))
            {
                format += $"&sub={regist_param.SubCode}";
            }

            return await HttpConnEx.ResponseJsonObject<RegistInfo>(format);
        }

        public static async Task<Tuple<ResultCode, RegistInfo>> regist_force(RegistParam regist_param)
        {
            string format = $"{URL.RegistForce}&license={regist_param.License}&mac={regist_param.MacAddress}";
            if (!StringEx.empty(regist_param.SubCode))
            {
                format += $"&sub={regist_param.SubCode}";
            }

            return await HttpConnEx.ResponseJsonObject<RegistInfo>(format);
        }

        public static async Task<Tuple<ResultCode, CodeOnlyInfo>> unregist()
        {
            return await HttpConnEx.ResponseJsonObject<CodeOnlyInfo>($"{URL.UnRegist}&hash={UserInfoManager.Instance.Hash}");
        }

        public static async Task<Tuple<ResultCode, CountInfo>> countUp(string license_code, string sub_code, int count, string date)
        {
            // Unlike regist, this call always sends sub, even when sub_code is empty, and it sends
            // count and date exactly as given.
            return await HttpConnEx.ResponseJsonObject<CountInfo>($"{URL.CountUp}&license={license_code}&sub={sub_code}&hash={UserInfoManager.Instance.Hash}&count={count}&date={date}");
        }

        public static async Task<Tuple<ResultCode, string>> getVersion()
        {
            //api呼び出し
            var res = await HttpConnEx.ResponseJsonObject<VersionInfo>(URL.GetVersion);
            // This fallback is returned when the call fails or any level of the response is null.
            // The result code is still passed through, so callers can tell a real version from the
            // fallback.
            string ver = "3.1.1.15";

            if (res.Item1.isSuccess() && res.Item2 != null && res.Item2.Data != null && res.Item2.Data.Version != null)
            {
                ver = res.Item2.Data.Version;
            }

            return Tuple.Create(res.Item1, ver);
        }

        public static async Task<Tuple<ResultCode, LicenseInfo>> getLicenseAndSub()
        {
            return await HttpConnEx.ResponseJsonObject<LicenseInfo>($"{URL.GetLicenseAndSub}&hash={UserInfoManager.Instance.Hash}");
        }
    }
}
