/*
 * Holds a settable WPF Cursor override behind an interface, so cursor changes can be redirected.
 */
using System.Windows.Input;

namespace SeltaRio.SyvoVel.Shared
{
    public interface IMouse
    {
        Cursor OverrideCursor { get; set; }
    }
}
