/*
 * Base view model with Prism property notification and navigation hooks. Every hook is empty by
 * default and IsNavigationTarget returns true, so Prism reuses an existing instance when
 * navigating to the same view again.
 */
using System.Reactive.Disposables;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;

namespace Core.ViewModel
{
    /// <summary>
    /// ビューモデルのベースクラス
    /// </summary>
    public class ViewModelBase : BindableBase, INavigationAware
    {
        /// <summary>
        /// 後始末で解放する購読
        /// </summary>
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        public ReactiveProperty<string> Title { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// Public wrapper so that code outside the view model can raise a change notification by
        /// property name.
        /// </summary>
        public void onPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public virtual void cleanUp()
        {
        }

        /// <summary>
        /// 後始末
        /// </summary>
        public virtual void CleanUp()
        {
            cleanUp();
            // After disposal, CompositeDisposable disposes anything added later at once.
            Disposables.Dispose();
        }
    }
}
