/*
 * Adds LogWebServiceOption to the shared option flags when /logwebservice appears; the OR keeps
 * whatever options earlier arguments turned on.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/logwebservice")]
    public sealed class LogWebServiceCommand : SwitchCommandBase<LogWebServiceCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.LogWebServiceOption;
            return true;
        }
    }
}
