/*
 * Ushort detail codes for UI failures, numbered 0 through 5 in order.
 */
namespace SydeNex
{
    public enum UIDetailCode : ushort
    {
        ExpansionPrevError = 0,
        ExpansionPostError,
        UnCreateStamp,
        NotExistImages,
        GetExpansionError,
        ImageunimplementedException,
    }
}
