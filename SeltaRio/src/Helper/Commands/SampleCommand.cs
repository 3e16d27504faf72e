/*
 * Parses the /sample= value as an integer sample period; on success the flag and the value are set
 * together, while text such as "5m" is ignored but still reported as handled.
 */
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/sample=")]
    public sealed class SampleCommand : PrefixCommandBase<SampleCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            int val;
            if (int.TryParse(argValue, out val))
            {
                CommandLineArgsHelper.IsSamplePeriodOverriden = true;
                CommandLineArgsHelper.SamplePeriodOverride = val;
            }
            return true;
        }
    }
}
