/*
 * The /noraw switch ORs NoRawOption into CommandLineArgsHelper.Options; the operation is
 * idempotent, so repeating the switch changes nothing further.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/noraw")]
    public sealed class NoRawCommand : SwitchCommandBase<NoRawCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.NoRawOption;
            return true;
        }
    }
}
