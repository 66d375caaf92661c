/*
 * Detail codes for API errors, cast to ushort by SupportCode and shown as its last four hex
 * digits. Numbering starts at 0, skips 2, and runs from OverWriteAccount = 3 up to 21, so
 * inserting a member shifts every later code.
 */
namespace SydeNex
{
    public enum APIErrorDetailCode : ushort
    {
        LicenseRegistError,
        InvalidAccount,
        OverWriteAccount = 3,
        SetCountPageError,
        SetLicenseCodeError,
        SetDeviceUsePaperError,
        SetUserUsePaperError,
        GetMaxUsePaperError,
        GetOfflineMaxUseTimeError,
        GetBuyTypeError,
        GetCanBeUsedError,
        CODE_NULL,
        CodeOnlyInfo_Code_int,
        CountInfo_ParseDeviceCount,
        CountInfo_ParseUserCount,
        LicenseOverwrite,
        PermissionDenyDevice,
        account_license_not_matching,
        account_pass_not_matching,
        convertBuyTypeError,
        convertCanBeUsedError,
    }
}
