/*
 * Matching /threepar, ignoring case, ORs ThreeParOption into CommandLineArgsHelper.Options without
 * disturbing bits that other switches have already set.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/threepar")]
    public sealed class ThreeParCommand : SwitchCommandBase<ThreeParCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.ThreeParOption;
            return true;
        }
    }
}
