namespace Prinovex.Model.Manager
{
    /// <summary>
    /// WithDelete marks a stamp operation that also deletes. Center puts the stamp on pages without
    /// differences; Nothing and Null are the callers' other names for None.
    /// </summary>
    public enum StampStatus
    {
        None,
        WithDelete,
        Center,
        Nothing = None,
        Null = None,
    }
}
