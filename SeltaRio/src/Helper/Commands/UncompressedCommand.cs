/*
 * The /uncompressed switch ORs UncompressedOption into the shared option flags; it takes no value
 * and reports the argument as handled.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/uncompressed")]
    public sealed class UncompressedCommand : SwitchCommandBase<UncompressedCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.UncompressedOption;
            return true;
        }
    }
}
