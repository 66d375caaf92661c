/*
 * Sends POST requests to the server and turns each reply into a ResultCode plus a JSON-decoded
 * object. ResponseJsonObject calls create, which uses createInner to apply proxy, timeout and
 * credential settings from ProxyInfoManager.Instance. sendRequest then copies the body into a
 * memory stream and reports whether the network was reached and which HTTP status came back. Only
 * a 200 reply is parsed, and exceptions become NetworkError instead of leaving ResponseJsonObject.
 */
using Prinovex.Model;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace SydeNex
{
    public static class HttpConnEx
    {
        private const int _timeout = 120 * 1000;

        static HttpConnEx()
        {
            // Applies to every ServicePoint in the process, closing idle connections after 119,999
            // ms.
            ServicePointManager.MaxServicePointIdleTime = _timeout - 1;
        }

        /// <summary>
        /// Example outcomes: a 200 with valid JSON gives Success. A 200 with bad JSON gives
        /// JsonParseError and default(T). A 503, or a WebException with Timeout status, gives
        /// InvalidRequestError since the network was reached. A failed name lookup gives
        /// NetworkError.
        /// </summary>
        public static async Task<Tuple<ResultCode, T>> ResponseJsonObject<T>(string url)
        {
            var ret_code = ResultCode.Success;
            T result = default(T);

            try {
                // No body is posted, so the content length is 0.
                var req = await create(url, null, "text/plain");

                using(var output = new MemoryStream()) {
                    var online_code = await req.sendRequest(output);
                    if(online_code.Item2 == HttpStatusCode.OK) {
                        ret_code = ResultCode.Success;
                        // outputToStream leaves the position at the end, so the stream is rewound
                        // before it is read.
                        output.Seek(0, SeekOrigin.Begin);
                        output.readBytes((int)output.Length);
                        output.Seek(0, SeekOrigin.Begin);

                        result = JsonEx.convertFromJson<T>(output);
                        if(result == null) {
                            ret_code = ResultCode.JsonParseError;
                        }
                    } else if(!online_code.Item1) {
                        ret_code = ResultCode.NetworkError;
                    } else {
                        ret_code = ResultCode.InvalidRequestError;
                    }
                }
            } catch(Exception e) {
                Log.write(e);
                ret_code = ResultCode.NetworkError;
            }
            return Tuple.Create(ret_code, result);
        }

        private static async Task<Tuple<bool, HttpStatusCode>> sendRequest(this HttpWebRequest req, Stream output)
        {
            bool online = true;
            HttpStatusCode code = HttpStatusCode.NotFound;
            try {
                using(var res = (HttpWebResponse)(await req.GetResponseAsync())) {
                    code = res.StatusCode;

                    using(Stream input = res.GetResponseStream()) {
                        await input.outputToStream(output);
                    }
                }
            } catch(WebException e) {
                // オフラインの場合
                if(e.Status == WebExceptionStatus.ProtocolError) {
                    // A ProtocolError carries the server's reply, such as a 500, so the network
                    // counts as reached and that status is reported.
                    var er = e.Response as HttpWebResponse;
                    code = er.StatusCode;
                } else if(e.Status == WebExceptionStatus.Timeout) {
                    code = HttpStatusCode.RequestTimeout;
                } else {
                    // ネットワーク問題
                    online = false;
                }
            } catch(Exception) {
                // 上記以外(応答の読み込み中のIOエラー等)は全て呼び出し元でネットワークエラーとする
                throw;
            } finally {
                if(req != null) {
                    // Abort runs on success and failure alike, releasing the connection once the
                    // body has been copied.
                    req.Abort();
                }
            }
            return Tuple.Create(online, code);
        }

        private static async Task<HttpWebRequest> create(string url, string post_obj, string content_type)
        {
            // Failures after creation are logged and the request is returned as configured so far,
            // so sending still goes ahead.
            HttpWebRequest req = createInner(url);
            try {
                req.Method = "POST";
                req.ContentType = content_type;
                // Basic credentials for the target URL go with the first request instead of
                // waiting for a challenge, using the proxy ID and password.
                if(ProxyInfoManager.Instance.AvailableAuthChecked) {
                    // PreAuthenticate
                    req.PreAuthenticate = true;
                    var cc  = new CredentialCache();
                    cc.Add(new Uri(url), "Basic", new NetworkCredential(ProxyInfoManager.Instance.ProxyAuthID, ProxyInfoManager.Instance.ProxyAuthPassword));
                    req.Credentials = cc;
                }

                if(post_obj != null) {
                    var postBytes = Encoding.UTF8.GetBytes(post_obj);

                    req.ContentLength = postBytes.Length;
                    using(var strm = req.GetRequestStream()) {
                        await strm.WriteAsync(postBytes, 0, postBytes.Length);
                    }
                } else {
                    req.ContentLength = 0;
                }
            } catch(WebException e) {
                Log.write(e);
            } catch(Exception e) {
                Log.write(e);
            }
            return req;
        }

        /// <summary>
        /// Proxy, credentials, Expect100Continue and the 120-second Timeout property are set only
        /// when AvailableProxy is true; otherwise the request keeps its defaults.
        /// </summary>
        private static HttpWebRequest createInner(string url)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            try {
                var pm = ProxyInfoManager.Instance;
                if(pm.AvailableProxy) {
                    if(pm.AutoAcquisition) {
                        req.Proxy = WebRequest.DefaultWebProxy;
                    } else {
                        // Example: address proxyhost and port 8080 give proxyhost:8080. A value
                        // WebProxy can't parse throws, is logged, and the request is returned
                        // without the remaining settings.
                        var addr = pm.ProxyAddress+":"+pm.ProxyPort;
                        req.Proxy = new WebProxy(addr);
                    }

                    if(pm.AvailableAuthChecked) {
                        req.Proxy.Credentials = new NetworkCredential(pm.ProxyAuthID, pm.ProxyAuthPassword);
                    } else {
                        // Without proxy credentials, the current Windows logon credentials go to
                        // the target server.
                        req.Credentials = CredentialCache.DefaultCredentials;
                    }
                    req.ServicePoint.Expect100Continue = false;
                    req.Timeout = _timeout;
                }
            } catch(Exception e) {
                Log.write(e);
            }
            return req;
        }
    }
}
