using System.Globalization;
using System.Windows.Controls;

namespace SeltaRio.Utility.Validation
{
    public class NonEmptyStringValidator : ValidationRule
    {
        /// <summary>
        /// Fails on null or "" but accepts whitespace and any value that is not a string.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var result = new ValidationResult(false, "Value cannot be empty.");

            if (value != null)
            {
                if (!(value is string text && text.Length == 0))
                {
                    result = ValidationResult.ValidResult;
                }
            }

            return result;
        }
    }
}
