/*
 * Byte-sized error categories numbered from 1, so default zero names none.
 */
namespace SydeNex
{
    public enum ErrorTypes : byte
    {
        NetworkError = 1,
        APIError,
        EnvironmentError,
        UIError,
        BackGroundError,
        EngineError,
    }
}
