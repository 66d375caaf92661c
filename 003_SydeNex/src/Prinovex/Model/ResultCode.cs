namespace Prinovex.Model
{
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
    }

    public static class ResultCodeEx
    {
        public static bool isSuccess(this ResultCode code)
        {
            return code == ResultCode.Success;
        }
    }
}
