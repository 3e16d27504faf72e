/*
 * Lists error codes, with None at zero and one code pinned to 2005.
 */
namespace SeltaRio.Utility.Enums
{
    public enum ErrorCodes
    {
        None = 0,
        PLOG_TARGET_ERROR_UNSUPPORTED_ALORITHMS = 2005
    }
}
