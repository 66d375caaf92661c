/*
 * Presenter for the system information dialog. At construction it copies the application version
 * from ISystemInfoProvider into the view model and makes OK end the dialog.
 */
using Core.Helper;
using Prinovex.Core.Command;
using Prinovex.Frame.Dialog.SystemInfo.View;
using Prinovex.Frame.Dialog.SystemInfo.ViewModel;
using Prinovex.Model.Provider;

namespace Prinovex.Frame.Dialog.SystemInfo.Presenter
{
    /// <summary>
    /// システム情報ダイアログ：ISystemInfoProvider の情報を表示する
    /// </summary>
    public class SystemInfoPresenter : DialogBase<SystemInfoWindow, SystemInfoViewModel>
    {
        public override DialogType getType()
        {
            return DialogType.SystemInfo;
        }

        public static SystemInfoPresenter create()
        {
            return CreatePresenterHelper.create<SystemInfoWindow, SystemInfoViewModel, SystemInfoPresenter>();
        }

        private SystemInfoPresenter(SystemInfoWindow v, SystemInfoViewModel vm) : base(v, vm)
        {
            // Read once through ServiceLocator.Current, which App sets during startup; a later
            // change to the version is not picked up.
            ViewModel.AppVersion = CommonServiceLocator.ServiceLocator.Current.GetInstance<ISystemInfoProvider>().AppVersion;

            // OKは閉じるだけ
            ViewModel.RunOKCommand = new DelegateCommand
            {
                ExecuteHandler = (p) =>
                {
                    FinishFunc();
                }
            };
        }
    }
}
