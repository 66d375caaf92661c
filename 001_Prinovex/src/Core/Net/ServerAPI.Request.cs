/*
 * Sends one HTTP request through a new handler and client, then turns the response into a result
 * code plus an optional body parsed from JSON. The caller passes the send as a delegate, together
 * with the statuses whose body should be parsed; other statuses map to fixed codes. CreateHandler
 * applies the current ProxyInfoManager settings to every handler, so a proxy change takes effect
 * on the next request.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Prinovex.Model;
using SydeNex;
using Newtonsoft.Json;

namespace Prinovex.Core.Net
{
    public static partial class ServerAPI
    {
        /// <summary>
        /// 送信と応答の解釈。parsing_codes のHTTPステータスなら本文をJSONとして T に読む。
        /// 送れなかった（オフライン・タイムアウト）ときは FailedInServer。
        /// </summary>
        private static async Task<(ResultCode status, T body)> Request<T>(Func<HttpClient, Task<HttpResponseMessage>> request, HttpStatusCode[] parsing_codes)
        {
            // Declared outside the try so that the status and text stay usable after the client is
            // disposed.
            HttpResponseMessage response;
            string text;
            try
            {
                using (var handler = CreateHandler())
                using (var client = CreateWebClient(handler))
                {
                    // _timeout is in milliseconds; a timeout surfaces as an exception and lands in
                    // the catch below.
                    client.Timeout = TimeSpan.FromMilliseconds(_timeout);
                    response = await request(client);
                    text = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e)
            {
                Log.write(e);
                return (ResultCode.FailedInServer, default(T));
            }

            var code = (int)response.StatusCode;
            // Listed statuses are tested first, so a 404 in the list is parsed rather than
            // reported as Not_Found.
            if (parsing_codes.Contains(response.StatusCode))
            {
                try
                {
                    return (ResultCode.SUCCESS, JsonConvert.DeserializeObject<T>(text));
                }
                catch (Exception e)
                {
                    Log.write(e);
                    return (ResultCode.ERROR_JSON, default(T));
                }
            }
            // For example, 208 gives Already_Reported, 412 gives ERROR_LICENSE, 503 gives
            // ERROR_CONNECTION, and 401 falls through to ERROR_SERVER.
            if (code == 208)
            {
                return (ResultCode.Already_Reported, default(T));
            }
            if (code == 304)
            {
                return (ResultCode.Not_Changed, default(T));
            }
            if (code == 404)
            {
                return (ResultCode.Not_Found, default(T));
            }
            if (code == 412)
            {
                return (ResultCode.ERROR_LICENSE, default(T));
            }
            if (code >= 500)
            {
                return (ResultCode.ERROR_CONNECTION, default(T));
            }
            return (ResultCode.ERROR_SERVER, default(T));
        }

        /// <summary>
        /// プロキシ設定（ProxyInfoManager）を HttpConnEx と同じ規則で適用する
        /// </summary>
        private static HttpClientHandler CreateHandler()
        {
            var handler = new HttpClientHandler();
            try
            {
                var pm = ProxyInfoManager.Instance;
                if (pm.AvailableProxy)
                {
                    handler.UseProxy = true;
                    // Automatic acquisition uses the system default proxy. Otherwise the address
                    // and port are joined, so "proxy" and "8080" give "proxy:8080".
                    handler.Proxy = pm.AutoAcquisition ? WebRequest.DefaultWebProxy : new WebProxy(pm.ProxyAddress + ":" + pm.ProxyPort);
                    if (pm.AvailableAuthChecked)
                    {
                        handler.Proxy.Credentials = new NetworkCredential(pm.ProxyAuthID, pm.ProxyAuthPassword);
                    }
                    else
                    {
                        // Without explicit proxy credentials, the current Windows user's
                        // credentials are sent.
                        handler.UseDefaultCredentials = true;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while applying the settings is only logged; the handler is returned as
                // configured up to that point.
                Log.write(e);
            }
            return handler;
        }
    }
}
