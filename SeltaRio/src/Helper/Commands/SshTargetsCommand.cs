/*
 * Records the /sshtargets= file path and ORs SshTargetsOption into the shared flags, keeping bits
 * set by other switches; a repeated switch keeps the last path.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/sshtargets=")]
    public sealed class SshTargetsCommand : PrefixCommandBase<SshTargetsCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            CommandLineArgsHelper.SshTargetsFile = argValue;
            CommandLineArgsHelper.Options |= CommandLineOptions.SshTargetsOption;
            return true;
        }
    }
}
