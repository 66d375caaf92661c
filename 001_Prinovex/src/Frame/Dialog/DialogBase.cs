using System;
using System.Windows;
using Core.Presenter;
using Core.ViewModel;

namespace Prinovex.Frame.Dialog
{
    /// <summary>
    /// ダイアログのベースクラス定義
    /// </summary>
    /// <typeparam name="TView">ダイアログで使用するビューのクラス</typeparam>
    /// <typeparam name="TViewModel">ダイアログで使用するビューモデルのクラス</typeparam>
    public abstract class DialogBase<TView, TViewModel> : PresenterBase<TView, TViewModel>, Prinovex.Frame.Dialog.DialogPresenter
        where TView : Window
        where TViewModel : ViewModelBase
    {

        /// <summary>
        /// ダイアログ種別を取得する
        /// </summary>
        /// <returns>ダイアログ種別</returns>
        public abstract DialogType getType();

        /// <summary>
        /// 処理開始
        /// </summary>
        public static void ShowAndWait()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="v">ビュー</param>
        /// <param name="vm">ビューモデル</param>
        public DialogBase(TView v, TViewModel vm) : base(v, vm)
        {
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        public void show()
        {
            // A presenter without a view does nothing instead of throwing.
            if (this.View == null)
            {
                return;
            }
            this.View.Show();
        }

        /// <summary>
        /// ダイアログを表示し、処理が完了するまで待機する
        /// </summary>
        public void showAndWait()
        {
            //ビューをチェック
            if (this.View == null)
            {
                // ShowDialog blocks until the window closes, for example through destroy.
                return;
            }

            //ダイアログ表示
            this.View.ShowDialog();
        }

        /// <summary>
        /// ビューを閉じ、後始末を行う
        /// </summary>
        public void destroy()
        {
            //ビューを閉じる
            this.View.Close();

            //後始末
            this.CleanUp();
        }

        /// <summary>
        /// ダイアログのOKボタンおよびキャンセルボタン押下時デリゲート型
        /// </summary>
        public Action<object> ContinueFunc { get; set; }

        /// <summary>
        /// ダイアログの完了デリゲート型
        /// </summary>
        public Action FinishFunc { get; set; }

    }
}
