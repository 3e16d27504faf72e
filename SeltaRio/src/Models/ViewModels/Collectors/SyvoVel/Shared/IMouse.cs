/*
 * Contract for reading and replacing the cursor that overrides all others in the application.
 */
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared
{
    public interface IMouse
    {
        Cursor OverrideCursor { get; set; }
    }
}
