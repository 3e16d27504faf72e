/*
 * Saves the /metafile= value as the meta file override and ORs in MetaFileOption, so the flag and
 * the path are always set together and the last path wins.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/metafile=")]
    public sealed class MetaFileCommand : PrefixCommandBase<MetaFileCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            CommandLineArgsHelper.MetaFileOverride = argValue;
            CommandLineArgsHelper.Options |= CommandLineOptions.MetaFileOption;
            return true;
        }
    }
}
