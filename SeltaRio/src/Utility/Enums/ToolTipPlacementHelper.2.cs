/*
 * Maps a ToolTipPlacement to a WPF PlacementMode. Top and Bottom map directly, Right gives
 * PlacementMode.Left, and any other value falls through to PlacementMode.Right.
 */
using System.Windows.Controls.Primitives;
using SeltaRio.Helper;

namespace SeltaRio.Utility.Enums
{
    public static class ToolTipPlacementHelper
    {
        public static PlacementMode Convert(ToolTipPlacement dir)
        {
            switch (dir)
            {
                case ToolTipPlacement.Top:
                    return System.Windows.Controls.Primitives.PlacementMode.Top;

                case ToolTipPlacement.Bottom:
                    return System.Windows.Controls.Primitives.PlacementMode.Bottom;

                case ToolTipPlacement.Right:
                    return System.Windows.Controls.Primitives.PlacementMode.Left;
            }

            return System.Windows.Controls.Primitives.PlacementMode.Right;
        }
    }
}
