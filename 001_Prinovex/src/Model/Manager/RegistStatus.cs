namespace Prinovex.Model.Manager
{
    /// <summary>
    /// Outcomes of license registration; ViewClose means the dialog was closed, ShowErrorDialog that an error dialog was shown.
    /// </summary>
    public enum RegistStatus
    {
        Success,
        Failed,
        FailedWithNetworkError,
        FailedServerError,
        LicenseOverwrite,
        VersionError,
        ViewClose,
        ShowErrorDialog
    }
}
