/*
 * Which image to display, Diff, Prev or Post; Diff is the default.
 */
namespace Prinovex.Model.Types
{
    public enum DisplayImageType
    {
        Diff,
        Prev,
        Post,
    }
}
