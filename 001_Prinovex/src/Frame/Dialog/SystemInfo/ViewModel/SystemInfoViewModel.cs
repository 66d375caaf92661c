/*
 * View model for the system information dialog: an OK command and an application version that
 * notifies bindings when it changes.
 */
using Core.ViewModel;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.SystemInfo.ViewModel
{
    /// <summary>
    /// システム情報ダイアログのビューモデル
    /// </summary>
    public class SystemInfoViewModel : ViewModelBase
    {
        public ICommand RunOKCommand { get; set; }

        string _app_version = "";
        public string AppVersion
        {
            get { return _app_version; }
            set
            {
                // Skips the notification when the value is unchanged.
                if (_app_version == value) return;
                _app_version = value;
                RaisePropertyChanged();
            }
        }
    }
}
