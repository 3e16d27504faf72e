/*
 * Rejects a bound value that is null or a zero-length string, and accepts any other value,
 * including a string made only of spaces.
 */
using System.Windows;
using System.Globalization;
using System.Windows.Controls;

namespace SeltaRio.Utility.Validation
{
    public class NonEmptyStringValidator : ValidationRule
    {
        public override ValidationResult Validate(object value,
            CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(false, "Value cannot be empty.");

            // Check for null or empty strings.
            if (value != null &&
                !(value is string text && text.Length == 0))
            {
                result = ValidationResult.ValidResult;
            }

            return result;
        }
    }
}
