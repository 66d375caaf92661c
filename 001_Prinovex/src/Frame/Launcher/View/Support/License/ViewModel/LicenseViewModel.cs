/*
 * Holds the license screen's bound state: four text fields for license code, device number, user
 * name and mail address, the busy indicator's visibility, and the register and proxy commands the
 * presenter assigns. Each text setter raises a change notification for the property it sets.
 * CheckVisible starts Collapsed and is switched by the presenter around registration. cleanUp
 * drops both commands before the base class cleans up.
 */
#region インポート
using Core.ViewModel;
using SydeNex;
using System.Windows;
using System.Windows.Input;
#endregion

namespace Prinovex.Frame.Launcher.View.Support.License.ViewModel
{
    public class LicenseViewModel : ViewModelBase
    {
        #region メンバ
        private string _License_text;
        private string _device_number_text;
        private string _user_name_text;
        private string _mail_address_text;

        /// <summary>
        /// ライセンス確認のチェックマークを表示するかどうかのバインド
        /// </summary>
        private Visibility _check_visible = Visibility.Collapsed;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LicenseViewModel()
        {
            // All four texts start as empty strings, so bindings and readers see "" rather than
            // null before anything is entered.
            _License_text = "";
            _device_number_text = "";
            _user_name_text = "";
            _mail_address_text = "";
        }
        #endregion

        #region 処理
        /// <summary>
        /// 破棄
        /// </summary>
        public override void cleanUp()
        {
            // Both commands were assigned by the presenter; they are cleared here before the base
            // class cleans up.
            RunRegistCommand = null;
            RunProxySettingCommand = null;
            base.cleanUp();
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 登録コマンド
        /// </summary>
        public ICommand RunRegistCommand { get; set; }
        /// <summary>
        /// プロキシ設定ボタンで呼ばれるコマンド
        /// </summary>
        public ICommand RunProxySettingCommand { get; set; }
        /// <summary>
        /// ライセンスバインド処理
        /// </summary>
        public string LicenseText
        {
            get { return _License_text; }
            set
            {
                // The early return applies only when StringEx.empty accepts the value and it
                // equals the stored text; any other assignment, including repeating the same
                // non-empty code, stores it and raises LicenseText again. The other three text
                // setters follow the same rule.
                if (StringEx.empty(value) && value == _License_text) { return; }
                _License_text = value;
                onPropertyChanged("LicenseText");
            }
        }
        /// <summary>
        /// 端末番号バインド処理
        /// </summary>
        public string DeviceNumberText
        {
            get { return _device_number_text; }
            set
            {
                if (StringEx.empty(value) && value == _device_number_text) { return; }
                _device_number_text = value;
                onPropertyChanged("DeviceNumberText");
            }
        }
        /// <summary>
        /// ユーザー名
        /// </summary>
        public string UserNameText
        {
            get { return _user_name_text; }
            set
            {
                if (StringEx.empty(value) && value == _user_name_text) { return; }
                _user_name_text = value;
                onPropertyChanged("UserNameText");
            }
        }
        /// <summary>
        /// メールアドレス
        /// </summary>
        public string MailAddressText
        {
            get { return _mail_address_text; }
            set
            {
                if (StringEx.empty(value) && value == _mail_address_text) { return; }
                _mail_address_text = value;
                onPropertyChanged("MailAddressText");
            }
        }
        /// <summary>
        /// ライセンスチェックボタンの実施中アイコンを表示しているかどうかのバインド処理
        /// </summary>
        public Visibility CheckVisible 
        {
            get { return _check_visible; }
            set
            {
                // Unlike the text setters, this one skips every unchanged value, so setting
                // Visible twice raises CheckVisible only once.
                if (_check_visible == value) { return; }

                _check_visible = value;

                onPropertyChanged("CheckVisible");
            }
        }  
        #endregion
    }
}
