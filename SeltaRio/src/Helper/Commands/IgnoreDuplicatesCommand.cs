/*
 * The /ignoreduplicates switch adds IgnoreDuplicatesOption to the options bit set; because the bit
 * is only ORed in here, giving the switch twice is harmless.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/ignoreduplicates")]
    public sealed class IgnoreDuplicatesCommand : SwitchCommandBase<IgnoreDuplicatesCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.IgnoreDuplicatesOption;
            return true;
        }
    }
}
