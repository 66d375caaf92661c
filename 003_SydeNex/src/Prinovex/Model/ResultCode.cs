/*
 * Lists the result codes returned by the network and license code, as uint values counting up from
 * 1. SUCCESS is a second name for Success, and isSuccess tests for that one value.
 */
namespace Prinovex.Model
{
    /// <summary>
    /// No member is 0, so default(ResultCode) matches no name and isSuccess returns false for it.
    /// </summary>
    public enum ResultCode : uint
    {
        Success = 0x00000001,
        NetworkError = 0x00000002,  // ネットワーク関連エラー
        JsonParseError = 0x00000003,
        InvalidRequestError = 0x00000004,   // リクエスト先に間違い（変な時にしか帰ってこない）
        FileNotFoundError = 0x00000005,
        InvalidFileError = 0x00000006,
        InvalidVersionError = 0x00000007,   // アプリケーションのバージョンがサーバのバージョンと同期していない。ライセンスの上限を超えて記録枚数でネット通信できなかった時も返ってくる？
        ServerError = 0x00000008,
        RequestApiError = 0x00000009,
        DuplicateIdError = 0x0000000A,
        LimitedAccessError = 0x0000000B,
        UnknownError = 0x0000000C,
        HashIsEmpty  = 0x0000000D,
        /// <summary>
        /// Same value as Success, so a result stored under either name passes isSuccess.
        /// </summary>
        SUCCESS = Success,
        ERROR_JSON = 0x0000000E,
        ERROR_FAULT = 0x0000000F,
        ERROR_SERVER = 0x00000010,
        ERROR_LICENSE = 0x00000011,
        ERROR_CONNECTION = 0x00000012,
        ERROR_NODATA = 0x00000013,
        FailedInServer = 0x00000014,
        Not_Changed = 0x00000015,
        Not_Found = 0x00000016,
        Already_Reported = 0x00000017,
        Available_Version = 0x00000018,
        Exceed_Instance_Count = 0x00000019,
        Local_LicFile_Not_Found = 0x0000001A,
        Local_Unknown_Error = 0x0000001B,
        LicenseFormatError = 0x0000001C,
        LicenseNecessaryAfter2020 = 0x0000001D,
    }

    public static class ResultCodeEx
    {
        public static bool isSuccess(this ResultCode code)
        {
            return code == ResultCode.Success;
        }
    }
}
