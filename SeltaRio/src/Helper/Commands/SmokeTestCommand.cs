/*
 * The /smoketest switch turns on SmokeTestOption by OR-ing it into the shared flags, so it
 * combines freely with any other switch.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/smoketest")]
    public sealed class SmokeTestCommand : SwitchCommandBase<SmokeTestCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.SmokeTestOption;
            return true;
        }
    }
}
