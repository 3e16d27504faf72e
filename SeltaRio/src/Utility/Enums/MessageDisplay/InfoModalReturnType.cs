/*
 * Result of an info modal. Unlike the error modal, it has no Help member.
 */
namespace SeltaRio.Utility.Enums.MessageDisplay
{
    public enum InfoModalReturnType
    {
        Default,
        Quit,
        Error
    }
}
