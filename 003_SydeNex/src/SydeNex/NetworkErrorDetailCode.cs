/*
 * Ushort detail codes for network failures, numbered consecutively from 0, so NoConnectionError is
 * the default value.
 */
namespace SydeNex
{
    public enum NetworkErrorDetailCode : ushort
    {
        NoConnectionError = 0,
        IrregularityAccess,
        IrregularityURL,
        IrregularityRequest,
        NotFound,
        EmptyParameters,
        ServerProblem,
        IncorrectProxyInformation,
        InternalServerError,
        Unknown,
        UnknownError,
        /// <summary>
        /// The p_ members continue the sequence, taking values 11 through 17.
        /// </summary>
        p_access_not_right,
        p_det_err,
        p_network_err,
        p_not_access,
        p_not_parameter,
        p_request_not_right,
        p_url_not_right,
    }
}
