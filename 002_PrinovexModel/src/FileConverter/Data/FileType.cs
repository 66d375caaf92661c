/*
 * Lists the recognised file kinds PDF, JPG and PNG, with UNKNOWN as FileInfo's default.
 */
namespace Prinovex.Model.FileConverter.Data
{
    public enum FileType
    {
        PDF,
        JPG,
        PNG,
        UNKNOWN
    }
}
