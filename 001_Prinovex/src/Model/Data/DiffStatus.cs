/*
 * Three states, PrevOnly, PostOnly and DiffExists; PrevOnly is the default zero value.
 */
namespace Prinovex.Model.Data
{
    public enum DiffStatus
    {
        PrevOnly,
        PostOnly,
        DiffExists
    }
}
