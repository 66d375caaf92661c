namespace Prinovex.Model
{
    /// <summary>
    /// The members are implicitly 0 to 6, in declaration order.
    /// The other names are the ones MainWindow handles (RECT ... PICKUP) and the ones
    /// MainViewModel and MainPresenter publish (ScalingRect ... LauncherSelect).
    /// </summary>
    public enum EditType
    {
        Rect, Lasso, Cancel, Default, Merge, LeaveMain, Adsorp,
        RECT = Rect, LASSO = Lasso, CANCEL = Cancel, NONE = Default, COMPLETE = Merge, CLOSED = LeaveMain, PICKUP = Adsorp,
        ScalingRect = Rect, DrawRect = Lasso, RectCancel = Cancel, RectMerge = Merge, ModeAdsorption = Adsorp, LauncherSelect = LeaveMain
    }
}
