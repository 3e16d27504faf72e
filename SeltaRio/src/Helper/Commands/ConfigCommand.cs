/*
 * The /config switch adds ConfigOption to CommandLineArgsHelper.Options; using OR rather than
 * assignment preserves every option set by earlier arguments.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/config")]
    public sealed class ConfigCommand : SwitchCommandBase<ConfigCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.ConfigOption;
            return true;
        }
    }
}
