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
    }
}
