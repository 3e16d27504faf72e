using System.Globalization;
using System.Windows.Controls;

namespace SeltaRio.Utility.Validation
{
    public class NonEmptyStringValidator : ValidationRule
    {
        /// <summary>
        /// Fails on null or "" but accepts whitespace; a value that is not a string throws here.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var result = new ValidationResult(false, "Value cannot be empty.");

            if (value != null)
            {
                if ((value as string).Length > 0)
                {
                    result = ValidationResult.ValidResult;
                }
            }

            return result;
        }
    }
}
