/*
 * Pairs a thumbnail OK/NG check box view with its view model and exposes the height and checked
 * state to callers. create builds the pair through the shared helper and returns the view through
 * its out parameter. The private constructor then wires the view's click and check events to the
 * view model's IsChecked, which holds the checked state that the getters and setters read and
 * write.
 */
namespace Prinovex.Frame.Dialog.Thumbnail.Presenter.CheckBox
{
    using global::Core.Helper;
    using global::Core.Presenter;
    using Thumbnail.View.CheckBox;
    using Thumbnail.ViewModel.CheckBox;


/// <summary>
/// サムネイルOK/NG 描画variableプレゼンタークラス
/// </summary>
public class ThumbnailCheckBoxPresenter : PresenterBase<ThumbnailCheckBox, ThumbnailCheckBoxViewModel>
{
    /// <summary>
    /// チェックボックス高さ設定
    /// </summary>
    /// <param name="height">高さ</param>
    public void setCheckboxHeight(int height)
    {
        // Sizes the border around the check box, not the check box itself.
        View.CheckboxBorder.Height = height;
    }

    /// <summary>
    /// チェックON/OFF取得
    /// </summary>
    /// <returns>チェックON/OFF</returns>
    public bool getChecked()
    {
        return ViewModel.IsChecked;
    }

    /// <summary>
    /// チェックON/OFF設定
    /// </summary>
    /// <param name="isCheck">チェックON/OFF</param>
    public void setChecked(bool isCheck)
    {
        ViewModel.IsChecked = isCheck;
    }

    /// <summary>
    /// チェックボックスの高さ取得
    /// </summary>
    /// <returns>チェックボックスの高さ</returns>
    public int getCheckboxHeight()
    {
        // The cast drops any fraction of the border height, so 24.7 returns 24.
        return (int)View.CheckboxBorder.Height;
    }

    /// <summary>
    /// サムネイルOK/NGプレゼンター生成メソッド
    /// </summary>
    /// <param name="v">サムネイルOK/NG描画View</param>
    /// <returns>サムネイルOK/NG描画 View-Presenter</returns>
    public static ThumbnailCheckBoxPresenter create(out ThumbnailCheckBox v)
    {
        return CreatePresenterHelper.create<ThumbnailCheckBox, ThumbnailCheckBoxViewModel, ThumbnailCheckBoxPresenter>(out v, null, null);
    }

    /// <summary>
    /// 生成メソッド
    /// </summary>
    /// <param name="v">サムネイルOK/NG描画View</param>
    /// <param name="vm">サムネイルOK/NG描画ViewModel</param>
    private ThumbnailCheckBoxPresenter(ThumbnailCheckBox v, ThumbnailCheckBoxViewModel vm)
        : base(v, vm)
    {
        // Wiring here means the view's events update the view model from the moment the pair is
        // built.
        setupIventObject();
    }

    /// <summary>
    /// イベントオブジェクトセットアップ
    /// </summary>
    private void setupIventObject()
    {
        View.Border_MouseLeftButtonDown = () =>
        {
            // A click on the border flips the state, so clicking anywhere in it toggles like the
            // box itself.
            ViewModel.IsChecked = !ViewModel.IsChecked;
        };
        View.Checkbox_Checked = () =>
        {
            // The check box events set a fixed value rather than flip it, so an event repeated for
            // the same state leaves it unchanged.
            ViewModel.IsChecked = true;
        };
        View.Checkbox_Unchecked = () =>
        {
            ViewModel.IsChecked = false;
        };
    }
}
}
