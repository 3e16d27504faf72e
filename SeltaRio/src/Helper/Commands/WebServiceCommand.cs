/*
 * Stores the /webservice= value as the web service URL override and ORs in NoWebServiceOption, the
 * same bit that the /nowebservice switch sets.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/webservice=")]
    public sealed class WebServiceCommand : PrefixCommandBase<WebServiceCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            CommandLineArgsHelper.WebServiceUrlOverride = argValue;
            CommandLineArgsHelper.Options |= CommandLineOptions.NoWebServiceOption;
            return true;
        }
    }
}
