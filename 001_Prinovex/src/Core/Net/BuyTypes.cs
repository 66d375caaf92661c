/*
 * Lists three purchase kinds: Standalone, Floating, and a separate Unknown.
 */
namespace Prinovex.Core.Net
{
    public enum BuyTypes
    {
        Standalone,
        Floating,
        Unknown,
    }
}
