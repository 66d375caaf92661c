namespace Prinovex.Model.Manager
{
    /// <summary>
    /// EnableReset is a separate value from Enable, so enabling can also request a reset.
    /// </summary>
    public enum AutoScalingStatus
    {
        Enable,
        EnableReset,
        Disable,
    }
}
