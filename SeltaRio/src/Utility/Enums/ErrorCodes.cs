/*
 * Named error codes. Apart from None, only the one explicit value is defined.
 */
namespace SeltaRio.Utility.Enums {
    public enum ErrorCodes {
        None = 0,
        PLOG_TARGET_ERROR_UNSUPPORTED_ALORITHMS = 2005
    }
}
