/*
 * An exact, case-insensitive /extended argument ORs ExtendedSessionOption into the shared option
 * flags, leaving any other option bits as they were.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/extended")]
    public sealed class ExtendedSessionCommand : SwitchCommandBase<ExtendedSessionCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.ExtendedSessionOption;
            return true;
        }
    }
}
