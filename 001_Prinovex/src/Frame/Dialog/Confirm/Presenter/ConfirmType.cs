/*
 * Lists the button combinations a confirm dialog can show, including none.
 */
namespace Prinovex.Frame.Dialog.Confirm.Presenter {
  /// <summary>
  /// ダイアログ ボタンの種類
  /// </summary>
  public enum ConfirmType {
    OKOnly,
    OKCancel,
    CancelOnly,
    CloseOnly,
    NoButton,
    YesCancel,
    YesNo,
  }
}
