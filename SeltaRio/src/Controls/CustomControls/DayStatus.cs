/*
 * States for a day control: none, not visible, grayed out, selected or selectable.
 */
namespace SeltaRio.Controls.CustomControls
{
    /// <summary>
    /// Types of day controls
    /// </summary>
    public enum DayStatus
    {
        None,
        NotVisible,
        GrayOut,
        Selected,
        Selectable
    }
}
