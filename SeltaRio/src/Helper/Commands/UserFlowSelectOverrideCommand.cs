/*
 * Stores the /userflowoverride= value in CommandLineArgsHelper.UserFlowSelectOverride, so a
 * repeated switch keeps only the last value, and always reports the argument as handled.
 */
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/userflowoverride=")]
    public sealed class UserFlowSelectOverrideCommand : PrefixCommandBase<UserFlowSelectOverrideCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            CommandLineArgsHelper.UserFlowSelectOverride = argValue;
            return true;
        }
    }
}
