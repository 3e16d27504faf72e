/*
 * States of a main-menu tab button, as passed to IAppRunner.UpdateTabsStatus.
 */
namespace SeltaRio.Utility.Enums
{
    public enum ButtonTabStatus
    {
        None,
        Selected,
        Disabled,
        Hidden
    }
}
