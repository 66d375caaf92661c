/*
 * Drives the scaling settings dialog. showDialog builds a presenter, wires both finishing
 * callbacks to destroy, and shows it with showAndWait. initialize installs the OK and text-change
 * commands and fills in the description for the current scaling type. Pressing OK stores the
 * all-pages choice in the shared ScalingInfoManager instance, closes the window and then runs the
 * caller's action. The description text comes from application resources chosen by the selected
 * type.
 */
using Core.Helper;
using Prinovex.Core.Command;
using Prinovex.Model.Manager;
using System;
using System.Windows;
namespace Prinovex.Frame.Dialog.ScalingSetting.Presenter {
    /// <summary>
    /// スケーリング設定ダイアログのプレゼンター。
    /// </summary>
    internal class ScalingSettingPresenter : DialogBase<View.ScalingSettingWindow, ViewModel.ScalingSettingViewModel> {
        /// <summary>
        /// ダイアログの表示。
        /// </summary>
        public static void showDialog(Action action) {
            var p = ScalingSettingPresenter.create();
            // All wiring is done before showAndWait, so the callbacks and the OK action are in
            // place while the dialog is shown.
            p.ViewModel.OKAction = action;
            p.FinishFunc = p.destroy;
            p.ContinueFunc = o => { p.destroy(); };
            // When automatic scaling is not enabled, the linear option is pre-checked so the
            // dialog opens with linear scaling selected.
            if (!p.ViewModel.AutoScalingEnabled) {
                p.ViewModel.LinearScalingChecked = true;
            }
            p.showAndWait();
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        public override void initialize() {
            base.initialize();
            this.setupCommandObject();
            this.setupEventObject();
            // This runs last, after the commands are installed, so the dialog opens with the
            // description of the already selected type.
            this.Description();
        }

        /// <summary>
        /// クリーンアップ。
        /// </summary>
        public override void cleanUp() {
            base.cleanUp();
        }

        /// <summary>
        /// 対象のダイアログタイプを取得。
        /// </summary>
        /// <returns></returns>
        public override DialogType getType() {
            return DialogType.ScalingSetting;
        }

        /// <summary>
        /// プレゼンタの作成
        /// </summary>
        public static new ScalingSettingPresenter create() {
            // The constructor is private, so this is the only way to get an instance.
            return CreatePresenterHelper.create<View.ScalingSettingWindow, ViewModel.ScalingSettingViewModel, ScalingSettingPresenter>(null, null, null);
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        ScalingSettingPresenter(View.ScalingSettingWindow v, ViewModel.ScalingSettingViewModel vm) :
            base(v, vm) { }

        /// <summary>
        /// コマンドの初期設定
        /// </summary>
        private void setupCommandObject() {
            //OKコマンド
            this.ViewModel.OKCommand = new DelegateCommand {
                ExecuteHandler = p => {
                    // The manager flag is written before the window closes and OKAction runs
                    // afterwards, so the caller's action sees the updated value.
                    ScalingInfoManager.Instance.isAllPage = ViewModel.AllAutoScalingChecked;
                    this.View.Close();
                    this.ViewModel.OKAction();
                }
            };
            //説明文書換(ボタンのチェックが外れただけでは呼ばれないっぽい)
            this.ViewModel.ChangeText = new DelegateCommand {
                ExecuteHandler = p => { Description(); }
            };
        }

        /// <summary>
        /// 選択中のスケーリング種別に応じた説明文の設定。
        /// </summary>
        public void Description() {
            switch (ScalingInfoManager.Instance.SelectedType) {
                case ScalingSettingType.Distortion:
                    // FindResource throws if the key is not present in the application resources.
                    this.ViewModel.Description = (string)Application.Current.FindResource("distortion_des");
                    break;
                // 直線
                case ScalingSettingType.Linear:
                    // Linear scaling has no description and clears the text, while a type outside
                    // these five cases leaves the previous text unchanged.
                    this.ViewModel.Description = "";
                    break;
                // 3点
                case ScalingSettingType.ThreePoints:
                    this.ViewModel.Description = (string)Application.Current.FindResource("three_point_des");
                    break;
                // 階層（自動）
                case ScalingSettingType.LayerAuto:
                    this.ViewModel.Description = (string)Application.Current.FindResource("layer_auto_des");
                    break;
                // 階層（セミ自動）
                case ScalingSettingType.LayerSemi:
                    this.ViewModel.Description = (string)Application.Current.FindResource("layer_semi_des");
                    break;
            }
        }

        /// <summary>
        /// イベントの初期設定。
        /// </summary>
        private void setupEventObject() {
        }
    }
}
