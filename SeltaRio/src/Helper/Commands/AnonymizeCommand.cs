/*
 * Adds AnonymizeOption to the shared option flags with a bitwise OR, so other switches' bits
 * survive and repeats or ordering make no difference.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/anon")]
    public sealed class AnonymizeCommand : SwitchCommandBase<AnonymizeCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.AnonymizeOption;
            return true;
        }
    }
}
