/*
 * Marks a blank as None, Prev or Post; None is the default zero value.
 */
namespace Prinovex.Model.Data
{
    public enum BlankType
    {
        None,
        Prev,
        Post
    }
}
