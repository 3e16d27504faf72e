/*
 * Every /settest= argument appends its value to TestFlags, so several test settings build up
 * instead of replacing one another.
 */
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/settest=")]
    public sealed class SetTestCommand : PrefixCommandBase<SetTestCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            CommandLineArgsHelper.TestFlags.Add(argValue);
            return true;
        }
    }
}
