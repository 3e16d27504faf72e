/*
 * Converts the app's ToolTipPlacement value into a WPF PlacementMode for positioning tooltips.
 */
using System;
using System.Windows.Controls.Primitives;

namespace SeltaRio.Utility.Enums
{
    public static class ToolTipPlacementHelper
    {
        public static PlacementMode Convert(ToolTipPlacement dir)
        {
            switch(dir)
            {
                // Top and Bottom map to the WPF modes of the same name; any unlisted value takes
                // the default branch, so no input throws.
                case ToolTipPlacement.Top:
                    return PlacementMode.Top;
                case ToolTipPlacement.Bottom:
                    return PlacementMode.Bottom;
                case ToolTipPlacement.Right:
                    return PlacementMode.Left;
                case ToolTipPlacement.Left:
                default:
                    return PlacementMode.Right;
            }
        }
    }
}
