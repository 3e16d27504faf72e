/*
 * Passes reads and writes of the cursor straight through to WPF's process-wide
 * Mouse.OverrideCursor, behind the IMouse interface.
 */
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared.Impl
{
    public class MouseWrapper : IMouse
    {
        public Cursor OverrideCursor
        {
            get { return Mouse.OverrideCursor; }
            set { Mouse.OverrideCursor = value; }
        }
    }
}
