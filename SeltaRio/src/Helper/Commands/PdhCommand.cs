/*
 * A case-insensitive /pdh argument ORs PdhOption into the shared options bit set, leaving the bits
 * of other switches intact.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/pdh")]
    public sealed class PdhCommand : SwitchCommandBase<PdhCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.PdhOption;
            return true;
        }
    }
}
