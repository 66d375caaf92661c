/*
 * Keeps the proxy settings for the whole application in one shared instance and persists them as
 * JSON in proxy.conf inside ConfigPath.ConfigDir. HttpConnEx reads Instance on every request, so
 * changes made here take effect on the next request. Credentials are written and read back only
 * when SaveAuthInfoChecked is set. Errors in either direction are logged rather than thrown.
 */
using System;
using System.IO;
using Prinovex.Core.Config;
using SydeNex;
using System.Runtime.Serialization;

namespace Prinovex.Model
{
    /// <summary>
    /// Only members marked DataMember are written, under the names given, and those names are the
    /// keys in proxy.conf.
    /// </summary>
    [DataContract()]
    public class ProxyInfoManager
    {
        // 静的コンストラクタ。nullにはならない(cf. ECMA-335)
        private static ProxyInfoManager _instance = new ProxyInfoManager();

        private ProxyInfoManager()
        {
        }

        /// <summary>
        /// The serializer builds objects without running constructors or initializers, so a file
        /// without this key loads as false, not true.
        /// </summary>
        [DataMember(Name = "auto_acquisition")]
        public bool AutoAcquisition {
            get;
            set;
        } = true;

        /**
         *　プロキシ情報を書き込む
         * **/
        public void saveProxyInfo()
        {
            string dir_path = ConfigPath.ConfigDir;
            string file_path = dir_path + @"\proxy.conf";
            try {
                if(!Directory.Exists(dir_path)) {
                    Directory.CreateDirectory(dir_path);
                }

                // 認証情報を保存しない場合はIDとパスワードを書き込まない(メモリ上の値はそのまま使う)
                var saved = (ProxyInfoManager)MemberwiseClone();
                // MemberwiseClone is shallow, but assigning new strings on the copy leaves the
                // shared instance's ID and password untouched.
                if(!saved.SaveAuthInfoChecked) {
                    saved.ProxyAuthID = "";
                    saved.ProxyAuthPassword = "";
                }
                // FileMode.Create replaces any earlier file. If convertToJson fails it returns
                // null and the file gets only a blank line, which later loads as no settings.
                using(var outputStream = new FileStream(file_path, FileMode.Create, FileAccess.Write)) {
                    using(var writer = new StreamWriter(outputStream)) {
                        writer.WriteLine(JsonEx.convertToJson<ProxyInfoManager>(saved));
                    }
                }
            } catch(Exception e) {
                Log.write(e);
            }
        }

        /**
         *　プロキシ情報を読み込む
         * **/
        public bool loadProxyInfo()
        {
            // フォルダが無ければ作る
            string dir_path = ConfigPath.ConfigDir;
            if(!Directory.Exists(dir_path)) {
                Directory.CreateDirectory(dir_path);
            }
            // ファイルを読み込む
            string file_path = dir_path + @"\proxy.conf";
            // A missing file leaves the current in-memory values as they are and reports false.
            if(!File.Exists(file_path)) {
                return false;
            }

            // Serializer
            try {
                // convertFromJson logs parse errors and returns null, which loadFile turns into
                // reset defaults and false.
                using(var stream = new FileStream(file_path, FileMode.Open)) {
                    var result = JsonEx.convertFromJson<ProxyInfoManager>(stream);
                    if(!loadFile(result)) {
                        return false;
                    }
                }
                return true;

            } catch(Exception e) {
                Log.write(e);
                return false;
            }
        }

        /// <summary>
        /// Given null, it resets every setting to its default and returns false. Otherwise it
        /// copies the connection settings, and takes AvailableAuthChecked and the credentials only
        /// when the loaded SaveAuthInfoChecked is true. Example: a file with save_auth_info_checked
        /// false but an auth_id still leaves ProxyAuthID empty.
        /// </summary>
        private bool loadFile(ProxyInfoManager result)
        {
            // 真っ白だったら
            if(result == null) {
                AvailableProxy = false;
                AutoAcquisition = true;
                ProxyAddress = "";
                ProxyPort = "";
                ProxyAuthID = "";
                ProxyAuthPassword = "";
                SaveAuthInfoChecked = false;
                AvailableAuthChecked = false;
                return false;
            } else {
                AvailableProxy = result.AvailableProxy;
                AutoAcquisition = result.AutoAcquisition;
                ProxyAddress = result.ProxyAddress;
                ProxyPort = result.ProxyPort;
                SaveAuthInfoChecked = result.SaveAuthInfoChecked;
                if(SaveAuthInfoChecked == true) {
                    AvailableAuthChecked = result.AvailableAuthChecked;
                    ProxyAuthID = result.ProxyAuthID;
                    ProxyAuthPassword = result.ProxyAuthPassword;
                } else {
                    AvailableAuthChecked = false;
                    ProxyAuthID = "";
                    ProxyAuthPassword = "";
                }
                return true;
            }
        }

        /// <summary>
        /// Always the same object, made by the static field initializer; the private constructor
        /// keeps other code from creating more.
        /// </summary>
        public static ProxyInfoManager Instance {
            get {
                return _instance;
            }
        }

        #region メンバ変数

        // プロキシを使うかどうか
        [DataMember(Name = "available_proxy")]
        public bool AvailableProxy {
            get;
            set;
        }

        // プロキシサーバのアドレス
        [DataMember(Name = "proxy_address")]
        public string ProxyAddress {
            get;
            set;
        }

        // プロキシサーバのポート番号
        [DataMember(Name = "proxy_port")]
        public string ProxyPort {
            get;
            set;
        }

        // 認証のID
        [DataMember(Name = "auth_id")]
        public string ProxyAuthID {
            get;
            set;
        }

        //認証のパスワード
        [DataMember(Name = "auth_password")]
        public string ProxyAuthPassword {
            get;
            set;
        }

        // 認証情報を保存するかどうか
        [DataMember(Name = "save_auth_info_checked")]
        public bool SaveAuthInfoChecked {
            get;
            set;
        }

        // 認証情報を保存していた場合その認証情報を使うかどうか
        [DataMember(Name = "qave_auth_info_checked")]
        public bool AvailableAuthChecked {
            get;
            set;
        }

        #endregion

    }
}
