/*
 * Tooltip sides. Top is 0, so it is the default.
 */
namespace SeltaRio.Utility.Enums
{
    public enum ToolTipPlacement
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
