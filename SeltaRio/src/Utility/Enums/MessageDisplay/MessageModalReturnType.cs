/*
 * Message modal result with no Default member, so the default value 0 is Quit.
 */
namespace SeltaRio.Utility.Enums.MessageDisplay
{
    public enum MessageModalReturnType
    {
        Quit,
        Error
    }
}
