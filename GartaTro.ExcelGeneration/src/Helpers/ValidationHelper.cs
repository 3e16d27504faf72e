/*
 * Argument guards that throw before any work is done: ArgumentNullException for null objects, and
 * ArgumentException for blank strings or values under 1, with the parameter name written into the
 * message.
 */
using System;

namespace GartaTro.ExcelGeneration.Helpers
{
    internal static class ValidationHelper
    {
        public static void ValidateNullObject(object obj, string parameterName)
        {
            if (obj == null)
                throw new ArgumentNullException(parameterName);
        }

        public static void ValidateNullOrWhiteSpaceString(string value, string parameterName)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException($"{parameterName} can't be null or whitespace.");
        }

        public static void ValidateDoubleLessThanOne(double value, string parameterName)
        {
            // A value of exactly 1 passes.
            if (value < 1)
                throw new ArgumentException($"{parameterName} can't be less than one.");
        }
    }
}
