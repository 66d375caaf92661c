namespace Prinovex.Model.Manager
{
    /// <summary>
    /// WithDelete marks a stamp operation that also deletes.
    /// </summary>
    public enum StampStatus
    {
        None,
        WithDelete,
    }
}
