/*
 * Records the /wmitargets= file path and ORs in WmiTargetsOption, mirroring /sshtargets=: the flag
 * and the path are set together, and the last path wins.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/wmitargets=")]
    public sealed class WmiTargetsCommand : PrefixCommandBase<WmiTargetsCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            CommandLineArgsHelper.WmiTargetsFile = argValue;
            CommandLineArgsHelper.Options |= CommandLineOptions.WmiTargetsOption;
            return true;
        }
    }
}
