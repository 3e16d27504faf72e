/*
 * Result of an error modal. Default is 0, Quit 1, Help 2 and Error 3.
 */
namespace SeltaRio.Utility.Enums.MessageDisplay
{
    public enum ErrorModalReturnType
    {
        Default,
        Quit,
        Help,
        Error
    }
}
