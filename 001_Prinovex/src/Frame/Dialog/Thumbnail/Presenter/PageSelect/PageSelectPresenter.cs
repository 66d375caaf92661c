/*
 * Presents a page-number dialog. setData fills in the current and last page, text typed in the
 * view is checked and stored in Page, and every Page change is reported through
 * UpdatePageSelection. OK hands the command parameter to the inherited ContinueFunc, and Cancel
 * calls FinishFunc.
 */
using Core.Helper;
using Prinovex.Core.Command;
using Prinovex.Frame.Dialog.Thumbnail.View.PageSelect;
using Prinovex.Frame.Dialog.Thumbnail.ViewModel.PageSelect;
using Prinovex.Properties;
using SydeNex;
using Reactive.Bindings.Extensions;
using System;
using System.Windows;

namespace Prinovex.Frame.Dialog.Thumbnail.Presenter.PageSelect
{
    class PageSelectPresenter : DialogBase<PageSelectWindow, PageSelectViewModel>
    {
        /// <summary>
        /// Zero-based while Page is one-based: setData(5, 10) sets both indexes to 4.
        /// </summary>
        public int initialIndex;
        public int prevIndex;

        public Action<int> UpdatePageSelection { get; set; }

        public override DialogType getType()
        {
            return DialogType.PageSelect;
        }

        public static PageSelectPresenter create()
        {
            return CreatePresenterHelper.create<PageSelectWindow, PageSelectViewModel, PageSelectPresenter>(null, null, null);
        }

        public void setData(int page, int max_page)
        {
            initialIndex = page - 1;
            prevIndex = initialIndex;
            ViewModel.MaxPage.Value = max_page;
            ViewModel.Page.Value = page;
        }

        private PageSelectPresenter(PageSelectWindow v, PageSelectViewModel vm) : base(v, vm)
        {
            setupCommandObject();
            setupEventObject();

            // Each change of Page, including the one made by setData, is passed to
            // UpdatePageSelection, so that handler must be assigned before setData is called. The
            // current value arrives on subscribing, before any handler can be assigned.
            ViewModel.Page
                .Subscribe(page =>
                {
                    UpdatePageSelection?.Invoke(page);
                }).AddTo(Disposables);

        }

        private void setupCommandObject()
        {
            ViewModel.OKCommand = new DelegateCommand
            {
                ExecuteHandler = p =>
                {
                    // ContinueFunc must be assigned before OK runs; it receives the command
                    // parameter unchanged.
                    ContinueFunc(p);
                }
            };

            ViewModel.CancelCommand = new DelegateCommand
            {
                ExecuteHandler = (p) =>
                {
                    FinishFunc();
                }
            };
        }

        private void setupEventObject()
        {
            // Input outside 1..MaxPage is ignored, and so is text that int.Parse rejects, whether
            // it is non-numeric, empty or too large: with MaxPage 10, "7" is accepted while "11",
            // "0" and "abc" change nothing.
            View.ValueChanged = (str) =>
            {
                int num;
                try
                {
                    num = int.Parse(str);
                    if (num > ViewModel.MaxPage.Value)
                    {
                        return;
                    }
                    if (num <= 0)
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    return;
                }

                ViewModel.Page.Value = num;
                // Called without a null check, so UpdatePageSelection must be set before the view
                // raises ValueChanged; the handler can get the page both here and through the Page
                // subscription.
                UpdatePageSelection(ViewModel.Page.Value);
            };
        }
    }
}
