/*
 * Given /unitypre42, ignoring case, this ORs UnityPre42Option into CommandLineArgsHelper.Options
 * while keeping every bit set by other arguments.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/unitypre42")]
    public sealed class UnityPre42Command : SwitchCommandBase<UnityPre42Command>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.UnityPre42Option;
            return true;
        }
    }
}
