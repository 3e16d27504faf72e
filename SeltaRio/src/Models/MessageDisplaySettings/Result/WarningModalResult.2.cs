/*
 * Carries how a warning modal was closed, as one WarningModalReturnType value.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Utility.Enums.MessageDisplay;

namespace SeltaRio.Models.MessageDisplaySettings.Result
{
    [ExcludeFromCodeCoverage]
    public class WarningModalResult
    {
        public WarningModalReturnType ReturnType { get; set; }
    }
}
