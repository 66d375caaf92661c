/*
 * Base for presenters. It holds one view and one view model and makes the view model the view's
 * DataContext whenever the view loads. CleanUp tears down the derived state, the subscriptions and
 * the view model together, in that order.
 */
using System.Reactive.Disposables;
using System.Windows;
using Core.ViewModel;

namespace Core.Presenter
{
    /// <summary>
    /// プレゼンターのベースクラス：ビューとビューモデルを結び付ける
    /// </summary>
    public class PresenterBase<TView, TViewModel>
        where TView : FrameworkElement
        where TViewModel : ViewModelBase
    {
        public TView View { get; private set; }

        /// <summary>
        /// This has a public setter; whichever view model is held at the next Loaded event becomes
        /// the DataContext.
        /// </summary>
        public TViewModel ViewModel { get; set; }

        /// <summary>
        /// Subscriptions added here are disposed by CleanUp.
        /// </summary>
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        public PresenterBase(TView v, TViewModel vm)
        {
            View = v;
            ViewModel = vm;
            // 派生クラスはコンストラクタや initialize でビューモデルのコマンドを設定するので、
            // ビューとの結び付けはビューの表示時に行う
            View.Loaded += (s, e) => View.DataContext = ViewModel;
        }

        public TView getView()
        {
            return View;
        }

        /// <summary>
        /// 生成直後に CreatePresenterHelper から呼ばれる
        /// </summary>
        public virtual void initialize()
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
            // Order: the derived hook runs first, then the subscriptions are disposed, then the
            // view model's own cleanup runs.
            cleanUp();
            Disposables.Dispose();
            ViewModel?.CleanUp();
        }
    }
}
