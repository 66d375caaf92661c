/*
 * Builds a view, a view model and a presenter, and joins them through the presenter's constructor.
 * It then lets the caller adjust the presenter before calling initialize and returning it. A view
 * or view model that the caller does not supply is created, including through a non-public
 * constructor.
 */
using System;
using System.Windows;
using Core.Presenter;
using Core.ViewModel;
using SydeNex;

namespace Core.Helper
{
    /// <summary>
    /// ビュー、ビューモデル、プレゼンターを生成して結び付ける
    /// </summary>
    public static class CreatePresenterHelper
    {
        /// <param name="vm">使用するビューモデル（null なら生成する）</param>
        /// <param name="v">使用するビュー（null なら生成する）</param>
        /// <param name="create_p">初期化前にプレゼンターへ施す処理</param>
        public static P create<V, VM, P>(VM vm = null, V v = null, Action<P> create_p = null)
            where V : FrameworkElement
            where VM : ViewModelBase
            where P : PresenterBase<V, VM>
        {
            // The true argument lets Activator use a non-public parameterless constructor.
            v = v ?? (V)Activator.CreateInstance(typeof(V), true);
            vm = vm ?? (VM)Activator.CreateInstance(typeof(VM), true);

            // プレゼンターのコンストラクタは private
            var p = GenericHelper.CreateInstance<P, V, VM>(v, vm);
            // This runs after the constructor but before initialize, so values set here are
            // visible to initialize but not to the constructor.
            create_p?.Invoke(p);
            p.initialize();
            return p;
        }

        public static P create<V, VM, P>(out V v, VM vm = null, Action<P> create_p = null)
            where V : FrameworkElement
            where VM : ViewModelBase
            where P : PresenterBase<V, VM>
        {
            // The new view is passed on as a non-null argument, so the other overload uses it
            // instead of creating a second view.
            v = (V)Activator.CreateInstance(typeof(V), true);
            return create<V, VM, P>(vm, v, create_p);
        }
    }
}
