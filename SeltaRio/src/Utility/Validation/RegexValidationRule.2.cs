/*
 * Validates a bound value by running Expression against its ToString() text, building a new Regex
 * on every call. Any match anywhere in the text passes unless the pattern uses anchors. A failed
 * match, which Regex returns as Match.Empty, gives the error result.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Text.RegularExpressions;
namespace SeltaRio.Utility.Validation
{
    public class RegexValidationRule : ValidationRule
    {
        public string Expression { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var regex = new Regex(Expression);
            var match = regex.Match(value.ToString());
            if (match == null || match == Match.Empty)
            {
                return new ValidationResult(false, "Please enter a valid input");
            }
            return ValidationResult.ValidResult;
        }
    }
}
