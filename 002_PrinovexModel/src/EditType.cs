namespace Prinovex.Model
{
    /// <summary>
    /// The members are implicitly 0 to 6, in declaration order.
    /// </summary>
    public enum EditType
    {
        Rect, Lasso, Cancel, Default, Merge, LeaveMain, Adsorp
    }
}
