/*
 * Lists the two results a message modal returns; Quit is zero.
 */
namespace SeltaRio.Utility.Enums.MessageDisplay
{
    public enum MessageModalReturnType
    {
        Quit,
        Error
    }
}
