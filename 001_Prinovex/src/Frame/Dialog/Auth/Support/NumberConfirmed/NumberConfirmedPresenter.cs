/*
 * Fills the usage dialog once, at construction, with sheets used and sheets available from
 * UserInfoManager.
 */
using Core.Presenter;
using Prinovex.Core.Command;
using Prinovex.Model.Manager;
using System.Windows;

namespace Prinovex.Frame.Dialog.Auth.Support.NumberConfirmed
{
    public class NumberConfirmedPresenter : PresenterBase<NumberConfirmedView, NumberConfirmedViewModel>
    {

        public NumberConfirmedPresenter(NumberConfirmedView v, NumberConfirmedViewModel vm) : base(v, vm)
        {
            setupCount();
        }

        private void setupCount()
        {
            // Used sheets add the recorded count and the offline count; for example, 120 recorded
            // plus 5 offline shows 125.
            ViewModel.CurrentUsedSheets = UserInfoManager.Instance.UserData.UserCount + UserInfoManager.Instance.OfflineCount;

            // A MaxCount of zero shows the fixed unlimited text instead of a number.
            if (UserInfoManager.Instance.UserData.MaxCount != 0)
            {
                ViewModel.AvailableSheets = UserInfoManager.Instance.UserData.MaxCount.ToString();
            }
            else
            {
                ViewModel.AvailableSheets = "無制限";
            }

        }

    }
}
