/*
 * Holds a chosen page and a page maximum as reactive properties, both starting at 1; nothing here
 * keeps the page within the maximum.
 */
using Core.ViewModel;
using Reactive.Bindings;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Thumbnail.ViewModel.PageSelect
{
    public class PageSelectViewModel : ViewModelBase
    {
        public ReactiveProperty<int> MaxPage { get; } = new ReactiveProperty<int>(1);
        public ReactiveProperty<int> Page { get; } = new ReactiveProperty<int>(1);

        public PageSelectViewModel() : base()
        {
        }

        /// <summary>
        /// The OK and Cancel commands are assigned by other code, and they are dropped here before
        /// the base cleanup runs.
        /// </summary>
        public override void CleanUp()
        {
            OKCommand = null;
            CancelCommand = null;

            base.CleanUp();
        }

        public ICommand OKCommand { set; get; }
        public ICommand CancelCommand { set; get; }
    }
}
