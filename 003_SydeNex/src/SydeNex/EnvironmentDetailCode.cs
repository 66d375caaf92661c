/*
 * Detail codes for environment errors, numbered 0 to 10 in order, passed to SupportCode.Create and
 * shown as four hex digits.
 */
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
        ImageSaveException,
        p_convert_time,
        p_load_local_info,
        p_save_local_info,
    }
}
