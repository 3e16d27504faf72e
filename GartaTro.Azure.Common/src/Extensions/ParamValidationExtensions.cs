using System;

namespace GartaTro.Azure.Common.Extensions
{
    public static class ParamValidationExtensions
    {
        /// <summary>
        /// Throws ArgumentNullException naming the parameter when the value is null; otherwise
        /// returns it unchanged, so the call can be chained into an assignment.
        /// </summary>
        public static T ThrowIfArgumentIsNull<T>(this T arg, string paramName) where T : class
        {
            if (arg == null)
            {
                throw new ArgumentNullException(paramName);
            }

            return arg;
        }
    }
}
