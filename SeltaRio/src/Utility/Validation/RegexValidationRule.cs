/*
 * Validates a WPF binding's value against the regular expression held in Expression. When the rule
 * runs after the source has been updated, it unwraps a BindingExpression through reflection. Null,
 * empty or non-string values, and text with no match anywhere, all fail with one fixed message.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using Text = System.Text.RegularExpressions;

namespace SeltaRio.Utility.Validation
{
    /// <summary>
    /// Validates text box against regex providing notification
    /// when user input is invalid
    /// </summary>
    public class RegexValidationRule : ValidationRule
    {
        /// <summary>
        /// Holds the Regex expression to be validated against
        /// </summary>
        public string Expression
        {
            get;
            set;
        }

        /// <summary>
        /// Overridden function used to validate user command
        /// </summary>
        /// <param name="value">Value entered by user in text box</param>
        /// <param name="cultureInfo">The culture information</param>
        /// <returns>Valid result if user input is valid, invalid result if user input is invalid</returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // check if value is type of binding expression
            string text = GetBoundValue(value) as string;

            // Expression must be set before validation, because the Regex constructor throws on
            // null. A match that takes longer than five seconds throws RegexMatchTimeoutException
            // instead of returning a result.
            Text.Regex regex = new Text.Regex(Expression, Text.RegexOptions.None, TimeSpan.FromSeconds(5));
            // At this point the text is already updated in the text property of the TextBox
            // so we validate value parameter instead of TextBox.Text
            Text.Match match = text == null ? null : regex.Match(text);

            // The pattern is not anchored, so a match on any part of the text passes; for example,
            // the pattern \d+ accepts abc1. Regex.Match returns Match.Empty when nothing matches,
            // and that is the failure case here.
            return (string.IsNullOrEmpty(text) || match == null || match == Text.Match.Empty) ? new ValidationResult(false, "Please enter a valid input") : ValidationResult.ValidResult;
        }

        /// <summary>
        /// Gets the value of the bounded value if binding expression
        /// </summary>
        /// <param name="value">Binding expression for text</param>
        /// <returns>Bound value as an object type</returns>
        private static object GetBoundValue(object value)
        {
            // WPF passes the BindingExpression instead of the value when the rule's ValidationStep
            // is UpdatedValue or CommittedValue.
            if (value is BindingExpression)
            {
                BindingExpression binding = (BindingExpression)value;

                // Using reflection to obtain the ResolvedSourcePropertyName that
                // Gives specific property name used in binding
                string resolvedPropName = binding.GetType()
                    .GetProperty("ResolvedSourcePropertyName",
                    BindingFlags.DeclaredOnly | BindingFlags.Instance
                    | BindingFlags.Public)
                    .GetValue(binding, null).ToString();

                object resolvedSource = binding.GetType()
                    .GetProperty("ResolvedSource",
                    BindingFlags.DeclaredOnly | BindingFlags.Instance
                    | BindingFlags.Public)
                    .GetValue(binding, null);

                // Reads the named property from the resolved source, so the value checked is the
                // one the source holds now. For a path such as Settings.Address, the resolved
                // source is the Settings object and the property name is Address.
                object resolvedValue = resolvedSource.GetType()
                    .GetProperty(resolvedPropName).GetValue(resolvedSource, null);

                return resolvedValue;
            }
            else
            {
                return value;
            }
        }
    }
}
