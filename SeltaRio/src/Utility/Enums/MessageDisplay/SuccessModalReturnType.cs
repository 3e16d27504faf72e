/*
 * Success modal result. Default is 0, Quit 1 and Error 2, as in the info and warning modals.
 */
namespace SeltaRio.Utility.Enums.MessageDisplay
{
    public enum SuccessModalReturnType
    {
        Default,
        Quit,
        Error
    }
}
