/*
 * Holds the bindable state of a progress dialog: a message text, a bar with a maximum and a
 * current value, and a cancel command. Nothing in this class subscribes to the command or changes
 * any of the values after they are created.
 */
using System;
using System.Reactive.Linq;
using Microsoft.Win32;
using Core.ViewModel;
using Prinovex.Model.Data;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace Prinovex.Frame.Dialog.Progress.ViewModel
{
    /// <summary>
    /// The bar starts at 0 of 100, so it begins empty until other code sets ProgressValue or
    /// ProgressMax.
    /// </summary>
    public class ProgressViewModel : ViewModelBase
    {
        /// <summary>
        /// ウィンドウに表示する文字列
        /// </summary>
        public ReactiveProperty<string> WindowProgressText { get; } = new ReactiveProperty<string>("");

        /// <summary>
        /// プログレスバーの最大値
        /// </summary>
        public ReactiveProperty<int> ProgressMax { get; } = new ReactiveProperty<int>(100);

        /// <summary>
        /// プログレスバーの値
        /// </summary>
        public ReactiveProperty<int> ProgressValue { get; } = new ReactiveProperty<int>(0);

        /// <summary>
        /// キャンセルボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand RunCancelCommand { get; } = new ReactiveCommand();

        #region メソッド

        #region コンストラクタ

        public ProgressViewModel()
        {
            
		}

        #endregion

        /* 描画処理 */

        #region View

        /// <summary>
        /// ページから離れる時の処理
        /// </summary>
        public override void CleanUp()
        {
            // Adds nothing to the base cleanup.
            base.CleanUp();
        }

        #endregion

        /* プロパティ */

        #region DialogViewModel

        /// <summary>
        /// ダイアログのサービス
        /// </summary>
        private IDialogService DialogService { get; }

        #endregion

        #endregion

    }
}
