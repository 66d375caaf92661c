namespace Prinovex.Model.Manager
{
    /// <summary>
    /// EnableReset is a separate value from Enable, so enabling can also request a reset.
    /// EnableRun and EnableSubLayerUserRun mark a correction that may run now, the latter by the
    /// user's rectangles.
    /// </summary>
    public enum AutoScalingStatus
    {
        Enable,
        EnableReset,
        Disable,
        EnableRun,
        EnableSubLayerUserRun,
    }
}
