namespace SydeNex
{
    public enum EnvironmentDetailCode : ushort
    {
        UnCreateOutPutForder,
        GetSaveUsePaperError,
        GetOfflineUseLimitTimeError,
        GetLocalInfoError,
        CompatibleModeError,
        ParseJsonError_Return,
        ParseJsonError_SavePDF,
    }
}
