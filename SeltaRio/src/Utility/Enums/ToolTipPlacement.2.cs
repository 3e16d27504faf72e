namespace SeltaRio.Utility.Enums
{
    /// <summary>
    /// Enum for placement of tooltip on screen.
    /// </summary>
    public enum ToolTipPlacement
    {
        /// <summary>
        /// Each value is explicit, so members can be reordered without changing them.
        /// </summary>
        Top = 0,
        Bottom = 1,
        Left = 2,
        Right = 3
    }
}
