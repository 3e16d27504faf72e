/*
 * Guards an argument in one chained call. A null throws ArgumentNullException, and a string that
 * is empty or only whitespace (such as "  ") throws ArgumentException. Any other value is returned
 * unchanged, and both exceptions name the parameter "arg".
 */
using System;
namespace GartaTro.Cloud.Aws.Collector.Extensions
{
    public static class ParamValidationExtensions
    {
        public static T ThrowIfNullOrEmpty<T>(this T arg)
        {
            if (arg == null)
            {
                throw new ArgumentNullException(nameof(arg));
            }

            if (arg is string && string.IsNullOrWhiteSpace(arg.ToString()))
            {
                throw new ArgumentException("Empty Argument", nameof(arg));
            }

            return arg;
        }
    }
}
