using Core.ViewModel;
using System;
using System.Net.WebSockets;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Util = SydeNex;

namespace Prinovex.Frame.Dialog.Auth.ViewModel
{
    public class AuthViewModel : ViewModelBase
    {
        private string _user_name = "";
        private string _license_code = "";
        /// <summary>
        /// Default sub-code text, the same placeholder AuthPresenter uses when no sub-code is
        /// found.
        /// </summary>
        private string _sub_code = "なし";

		private string _version_info = "";
		private string _version_transmission_text = "";
		private string _copyright = "";
		private string _gs_version = "";

        /// <summary>
        /// Stays Collapsed until the version check reports a newer version.
        /// </summary>
        private Visibility _updateButtonVisibility = Visibility.Collapsed;

        public AuthViewModel()
        {
			try
			{
				System.Version ver = Assembly.GetExecutingAssembly().GetName().Version;
				_version_info = string.Format($"Ver. {ver.Major}.{ver.Minor}.{ver.Build}.{ver.Revision}");
				_copyright = "© 2019 vendor.example";

			}
			catch (Exception ex)
			{
				// On failure, a support code is built from a fresh AuthWindow and passed to the
				// error-message log with the exception; any field not yet reached stays empty.
				Util.SupportCode code = Util.SupportCode.create<Frame.Dialog.Auth.View.AuthWindow>(new Frame.Dialog.Auth.View.AuthWindow());
				Frame.Support.ErrorMessage.Presenter.ErrorMessagePresenter.setCatchErrorLog(ex, code.ToString(), true);
				Util.Log.write(ex);
			}
		}

        /// <summary>
        /// Commands are nulled before the base cleanup so the view model drops its references to
        /// the presenter's handlers.
        /// </summary>
        public override void CleanUp()
        {
            ReleaseLicenseCommand = null;
            NumberConfirmedCommand = null;
            UpdateCommand = null;
            RunOKCommand = null;
            base.CleanUp();
        }


        public string UserName
        {
            get { return _user_name; }
            set 
            {
                if (_user_name == value) return;
                _user_name = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// AuthPresenter stores only the masked form here.
        /// </summary>
        public string LicenseCode
        {
            get { return _license_code; }
            set 
            {
                if (_license_code == value) return;
                _license_code = value;
                RaisePropertyChanged();
            }
        }
        public string SubCode
        {
            get { return _sub_code; }
            set 
            {
                if (_sub_code == value) return;
                _sub_code = value;
                RaisePropertyChanged();
            }
        }
        public string VersionInfo
        {
            get { return _version_info; }
            set 
            {
                if (_version_info == value) return;
                _version_info = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Holds either the newer-version notice or the up-to-date text, chosen by AuthPresenter's
        /// version check.
        /// </summary>
        public string VersionTransmissionText
        {
            get { return _version_transmission_text; }
            set 
            {
                if (_version_transmission_text == value) return;
                _version_transmission_text = value;
                RaisePropertyChanged();
            }
        }
        public string Copyright
        {
            get { return _copyright; }
            set {
                if (_copyright == value) return;
                _copyright = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Holds the string reported by GSPDFConverter.getVersion.
        /// </summary>
        public string GSVersion
        {
            get { return _gs_version; }
            set {
                if (_gs_version == value) return;
                _gs_version = value;
                RaisePropertyChanged();
            }
        }
        public Visibility UpdateButtonVisibility
        {
            get { return _updateButtonVisibility; }
            set {
                if (_updateButtonVisibility == value) return;
                _updateButtonVisibility = value;
                RaisePropertyChanged();
            }
        }

        public ICommand ReleaseLicenseCommand { get; set; }
        public ICommand NumberConfirmedCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
        public ICommand RunOKCommand { get; set; }


    }
}
