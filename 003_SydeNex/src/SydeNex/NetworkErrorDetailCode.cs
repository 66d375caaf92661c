namespace SydeNex
{
    public enum NetworkErrorDetailCode : ushort
    {
        /// <summary>
        /// Zero means no connection, so a default value reads as this failure; inserting members
        /// shifts later codes.
        /// </summary>
        NoConnectionError = 0,
        IrregularityAccess,
        IrregularityURL,
        IrregularityRequest,
        NotFound,
        EmptyParameters,
        ServerProblem,
        IncorrectProxyInformation,
    }
}
