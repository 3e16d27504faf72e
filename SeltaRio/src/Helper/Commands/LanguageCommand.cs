/*
 * Keeps the raw /lang= value as the language override without checking it, and a later /lang=
 * argument replaces an earlier one.
 */
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/lang=")]
    public sealed class LanguageCommand : PrefixCommandBase<LanguageCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            CommandLineArgsHelper.LanguageOverride = argValue;
            return true;
        }
    }
}
