/*
 * Holds the endpoint URLs as query strings that differ only in their ptype and action values. They
 * are all built once, when the type is initialized, from a single base.
 */
namespace Prinovex.Core.Net
{
    public static class URL
    {
        /// <summary>
        /// 環境変数 PRINOVEX_API_URL（例 "http://127.0.0.1:8731/"）があれば、ServerAPI と下の各URLの
        /// 宛先をすべてそこへ向ける（試験やライセンスサーバのスタンドイン用）。URLBase より前に置くこと。
        /// </summary>
        public static readonly string ApiOverride = System.Environment.GetEnvironmentVariable("PRINOVEX_API_URL");
        /// <summary>
        /// The base ends with "?", so each endpoint adds "ptype=...&amp;action=..." to it. For
        /// example, an override X gives Ping as "X?ptype=check&amp;action=ping".
        /// </summary>
        private static readonly string URLBase = ApiOverride != null ? ApiOverride + "?" : "https://api.service.example?";
        public static readonly string Ping = $"{URLBase}ptype=check&action=ping";
        public static readonly string Login = $"{URLBase}ptype=login&action=auth";
        public static readonly string Regist = $"{URLBase}ptype=login&action=registid";
        public static readonly string RegistForce = $"{URLBase}ptype=login&action=regist_force";
        public static readonly string UnRegist = $"{URLBase}ptype=login&action=releasehash";
        public static readonly string CountUp = $"{URLBase}ptype=count&action=countup";
        public static readonly string GetVersion = $"{URLBase}ptype=version&action=get";
        public static readonly string GetLicenseAndSub = $"{URLBase}ptype=license&action=get";

        /// <summary>
        /// Returns the base with its trailing "?".
        /// </summary>
        public static string getApiUrl() => URLBase;
    }
}
