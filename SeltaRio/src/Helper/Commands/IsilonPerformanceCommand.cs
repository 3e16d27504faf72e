/*
 * The /isilonperformance switch ORs the IsilonPerformance bit into the shared options; it carries
 * no value, and other bits are left unchanged.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/isilonperformance")]
    public sealed class IsilonPerformanceCommand : SwitchCommandBase<IsilonPerformanceCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.IsilonPerformance;
            return true;
        }
    }
}
