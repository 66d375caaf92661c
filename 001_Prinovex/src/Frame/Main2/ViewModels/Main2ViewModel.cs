/*
 * Holds one integer property that raises a change notification only when its value actually
 * changes. The constructor takes three services but stores none of them.
 */
using Core.ViewModel;
using Prinovex.Frame.Main.View;
using Prinovex.Model.Manager;
using Prinovex.Model.Provider;
using Prism.Events;
using Prism.Regions;
using System.Net.Http;

namespace Prinovex.Frame.Main2.ViewModels
{
    internal class Main2ViewModel : ViewModelBase
    {
 


        #region プロパティ

        private int _test_text;
        public int TestText
        {
            get { return _test_text; }
            set
            {
                // Assigning the current value returns here, so no PropertyChanged is raised.
                if (_test_text == value)
                {
                    return;
                }
                _test_text = value;
                RaisePropertyChanged(nameof(TestText));
            }
        }
        #endregion プロパティ

        public Main2ViewModel(ISystemInfoProvider systemInfoProvider,
                    IEventAggregator eventAggregator,
                    IRegionManager regionManager)
        {
        }



    }

}
