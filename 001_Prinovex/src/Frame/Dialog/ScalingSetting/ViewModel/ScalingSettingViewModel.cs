/*
 * Backs the correction-settings dialog. The constructor loads the stored distortion ratio and
 * turns it into an index from 0 to 5. OnDialogOpened turns on either auto correction or its reset,
 * depending on the is_auto_scaled parameter. SelectCommand records the chosen correction type, its
 * description text and whether the all-pages option applies. OKCommand then packs the type, the
 * all-pages flag, the distortion index and a save flag into the dialog result and asks the host to
 * close. OK stays disabled until the first choice is made.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Core.ViewModel;
using Prinovex.Model.Manager;

namespace Prinovex.Frame.Dialog.ScalingSetting.ViewModel {
  public class ScalingSettingViewModel : ViewModelBase, IDialogAware {
    /// <summary>
    /// 選択したスケーリングタイプ
    /// </summary>
    private ScalingType SelectScalingType;

    /// <summary>
    /// 全ページ一括自動補正有効フラグ
    /// </summary>
    public ReactiveProperty<bool> AllAutoScalingEnabled { get; } = new ReactiveProperty<bool>(false);

    ///<summary>
    /// 自動補正有効フラグゲッター・セッター
    ///</summary>
    public ReactiveProperty<bool> AutoScalingEnabled { get; } = new ReactiveProperty<bool>(true);

    ///<summary>
    /// 自動補正リセット有効フラグ
    ///</summary>
    public ReactiveProperty<bool> AutoScalingResetEnabled { get; } = new ReactiveProperty<bool>(false);

    ///<summary>
    /// 全ページ一括自動補正有効フラグ
    ///</summary>
    public ReactiveProperty<bool> AllAutoScalingChecked { get; } = new ReactiveProperty<bool>(false);

    ///<summary>
    /// 説明テキスト
    ///</summary>
    public ReactiveProperty<string> DescriptionText { get; } = new ReactiveProperty<string>();

    ///<summary>
    /// サブレイヤーチェックボックスの表示/非表示
    ///</summary>
    public ReactiveProperty<Visibility> SublayerScalingVisibility { get; } = new ReactiveProperty<Visibility>();

    /// <summary>
    /// OKボタン活性/非活性
    /// </summary>
    public ReactiveProperty<bool> OKButtonEnabled { get; } = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Index 0 to 5 stands for the stored ratios 0.5 to 1.0 in steps of 0.1. The default 2 matches
    /// 0.7 and is kept when nothing is stored.
    /// </summary>
    public ReactiveProperty<int> DistortionMatchParcent { get; } = new ReactiveProperty<int>(2);

    ///<summary>
    /// 決定ボタン押下時のCommand
    ///</summary>
    public ReactiveCommand OKCommand { get; } = new ReactiveCommand();

    ///<summary>
    /// ダイアグラム選択時のCommand
    ///</summary>
    public ReactiveCommand<string> SelectCommand { get; } = new ReactiveCommand<string>();

    /// <summary>
    /// Read only in the constructor, so changing it afterwards does not change
    /// SublayerScalingVisibility.
    /// </summary>
    private bool _sublayer_scaling_enabled = true; // サブレイヤーボタン表示フラグ

    ///<summary>
    /// スケーリング設定ダイアログViewModelコンストラクタ
    ///</summary>
    ///<param name="dialogService">DialogService</param>
    public ScalingSettingViewModel(IDialogService dialogService) {
      DialogService = dialogService;
      SublayerScalingVisibility.Value = (_sublayer_scaling_enabled) ? Visibility.Visible : Visibility.Collapsed;

      ///歪率情報読出し_S
      DistortionMatchParcentManager.Instance.LoadDistortionInfo();
      string value = DistortionMatchParcentManager.Instance.DistortionMatchParcentValue;
      // An empty or null stored value skips the mapping and leaves the index at its default of 2.
      if( !string.IsNullOrEmpty( value ) ) {
        // The text is parsed as a number and matched exactly against the six ratios. For example
        // "0.8" gives index 3, while "0.75" matches no case and falls to index 2.
        double? parcent = double.Parse( value );
        switch( parcent ) {
        case 0.5: {
            DistortionMatchParcent.Value = 0;
          }
          break;
        case 0.6: {
            DistortionMatchParcent.Value = 1;
          }
          break;
        case 0.7: {
            DistortionMatchParcent.Value = 2;
          }
          break;
        case 0.8: {
            DistortionMatchParcent.Value = 3;
          }
          break;
        case 0.9: {
            DistortionMatchParcent.Value = 4;
          }
          break;
        case 1: {
            DistortionMatchParcent.Value = 5;
          }
          break;
        default: {
            DistortionMatchParcent.Value = 2;
          }
          break;
        }
      }
      ///歪率情報読出し_E

      SetupCommand();
    }

    public override void CleanUp() {
      base.CleanUp();
    }
    
    public void OnDialogOpened(IDialogParameters parameters) {
      // スケール設定チェック
      bool is_auto_scaled = parameters.GetValue<bool>("is_auto_scaled");
      // Exactly one of the two options is on: is_auto_scaled true disables auto correction and
      // enables its reset, and false does the reverse.
      AutoScalingEnabled.Value = !is_auto_scaled;
      AutoScalingResetEnabled.Value = !AutoScalingEnabled.Value;
    }
    
    public void OnDialogClosed() {
    }
    
    private void SetupCommand() {
      //決定ボタン押下
      OKCommand
        .Subscribe(_ => {
          var parameters = new DialogParameters();
          parameters.Add( "select_scaling_type", SelectScalingType );
          // A tick left from Auto or AutoPlus counts only while the option is enabled.
          parameters.Add( "all_page", AllAutoScalingChecked.Value && AllAutoScalingEnabled.Value );
          // The index 0 to 5 is sent, not the ratio, so a stored 0.8 left unchanged is sent as 3.
          parameters.Add( "match_par_value", DistortionMatchParcent.Value );
          parameters.Add( "save", true );
          // With no subscriber on RequestClose the null check makes OK do nothing.
          RequestClose?.Invoke( new DialogResult( ButtonResult.OK, parameters ) );
        })
        .AddTo( Disposables );

      //ダイアグラム選択
      SelectCommand
        .Subscribe( choice => {
          // OK starts disabled and is enabled by the first choice; nothing in this class disables
          // it again.
          OKButtonEnabled.Value = true;
          // An unknown choice enables OK but keeps the previous text and type.
          switch( choice ) {
          case "AutoScaling": {
              // FindResource throws when the key is not in the application resources, so every key
              // used in these cases must exist there.
              DescriptionText.Value = Application.Current.FindResource( "distortion_des" ).ToString();
              SelectScalingType = ScalingType.Auto;
              // Only AutoScaling and AutoScalingPlus set this true; every other case below sets it
              // false.
              AllAutoScalingEnabled.Value = true;
            }
            break;

          case "AutoScalingPlus": {
              // AutoScalingPlus alone clears the description instead of loading one from
              // resources.
              DescriptionText.Value = "";
              SelectScalingType = ScalingType.AutoPlus;
              AllAutoScalingEnabled.Value = true;
            }
            break;

          case "AutoLayer": {
              DescriptionText.Value = Application.Current.FindResource( "layer_auto_des" ).ToString();
              SelectScalingType = ScalingType.Sublayer;
              AllAutoScalingEnabled.Value = false;
            }
            break;

          case "AutoLayer2": {
              DescriptionText.Value = Application.Current.FindResource( "layer_auto2_des" ).ToString();
              SelectScalingType = ScalingType.Sublayer2;
              AllAutoScalingEnabled.Value = false;
            }
            break;

          case "ThreePoint": {
              DescriptionText.Value = Application.Current.FindResource( "three_point_des" ).ToString();
              SelectScalingType = ScalingType.Three;
              AllAutoScalingEnabled.Value = false;
            }
            break;

          case "SemiLayer": {
              DescriptionText.Value = Application.Current.FindResource( "layer_semi_des" ).ToString();
              SelectScalingType = ScalingType.Rect;
              AllAutoScalingEnabled.Value = false;
            }
            break;

          case "SemiLayer2": {
              DescriptionText.Value = Application.Current.FindResource( "layer_semi2_des" ).ToString();
              SelectScalingType = ScalingType.Rect2;
              AllAutoScalingEnabled.Value = false;
            }
            break;

          case "Reset": {
              DescriptionText.Value = Application.Current.FindResource( "reset_scaled" ).ToString();
              SelectScalingType = ScalingType.Reset;
              AllAutoScalingEnabled.Value = false;
            }
            break;
          }
        })
        .AddTo( Disposables );
    }

    private IDialogService DialogService { get; }

    /// <summary>
    /// Looked up in resources on each read, so the title follows the current resource dictionary.
    /// </summary>
    public string Title { get => Application.Current.FindResource( "correction_setting" ).ToString(); }

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog() {
      // Closing is never vetoed, whether or not a choice was made.
      return true;
    }
  }
}
