/*
 * Lists numeric detail codes for environment and JSON-parsing failures, stored as 16-bit unsigned
 * values numbered from zero.
 */
using System;

namespace SydeNex {
    public enum EnviromentDetailCode : UInt16 {
        UnCreateOutPutForder = 0,
        GetSaveUsePaperError = 1,
        GetOfflineUseLimitTimeError = 2,
        GetLocalInfoError = 3,
        CompatibleModeError = 4,
        ParseJsonError_Return = 5,
        ParseJsonError_SavePDF = 6,
    }
}
