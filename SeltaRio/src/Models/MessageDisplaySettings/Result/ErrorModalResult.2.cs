/*
 * Carries how an error modal was closed, as an ErrorModalReturnType, plus a flag for ignoring the
 * error.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Utility.Enums.MessageDisplay;

namespace SeltaRio.Models.MessageDisplaySettings.Result
{
    [ExcludeFromCodeCoverage]
    public class ErrorModalResult
    {
        public ErrorModalReturnType ReturnType { get; set; }
        public bool IgnoreError { get; set; }
    }
}
