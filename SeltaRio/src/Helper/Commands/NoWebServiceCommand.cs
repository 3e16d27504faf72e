/*
 * Adds NoWebServiceOption to the shared flags for /nowebservice; the /webservice= switch sets this
 * same bit alongside its URL override.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/nowebservice")]
    public sealed class NoWebServiceCommand : SwitchCommandBase<NoWebServiceCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.NoWebServiceOption;
            return true;
        }
    }
}
