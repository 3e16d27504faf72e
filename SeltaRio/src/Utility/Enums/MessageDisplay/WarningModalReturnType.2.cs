/*
 * Lists the three results a warning modal can return; Default is zero.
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
