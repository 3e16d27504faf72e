/*
 * Adds SoapTraceOption to CommandLineArgsHelper.Options when /soaptrace is given; bits from other
 * switches stay set because the flag is ORed in.
 */
using DotNetPLog;
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/soaptrace")]
    public sealed class SoapTraceCommand : SwitchCommandBase<SoapTraceCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.SoapTraceOption;
            return true;
        }
    }
}
