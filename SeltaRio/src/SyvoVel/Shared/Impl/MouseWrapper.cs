/*
 * Reads and sets WPF's application-wide override cursor through an interface; setting null clears
 * the override.
 */
using System.Windows.Input;

namespace SeltaRio.SyvoVel.Shared.Impl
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
