/*
 * Warning modal result, with the same members and values as InfoModalReturnType.
 */
namespace SeltaRio.Utility.Enums.MessageDisplay
{
    public enum WarningModalReturnType
    {
        Default,
        Quit,
        Error
    }
}
