/*
 * Detail codes for background-task errors, numbered 0 to 8 in order, which SupportCode shows as
 * four hex digits.
 */
namespace SydeNex
{
    public enum BackGroundDetailCode : ushort
    {
        DeleteForderError,
        DeliteOldLicenseFile,
        UnCreateDirectory,
        UnLoadThumbnailImages,
        UnCreateThumbnailImages,
        GetVersionFromBinaryError,
        CopyPrevPathError,
        BackUpImageError,
        ImageImportException,
    }
}
