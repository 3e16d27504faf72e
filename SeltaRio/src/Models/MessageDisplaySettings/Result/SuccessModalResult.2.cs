/*
 * Carries how a success modal was closed, as one SuccessModalReturnType value.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Utility.Enums.MessageDisplay;

namespace SeltaRio.Models.MessageDisplaySettings.Result
{
    [ExcludeFromCodeCoverage]
    public class SuccessModalResult
    {
        public SuccessModalReturnType ReturnType { get; set; }
    }
}
