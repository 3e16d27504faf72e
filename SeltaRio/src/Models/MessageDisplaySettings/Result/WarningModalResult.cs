/*
 * Result of a warning window, carrying only the return type that closed it.
 */
using SeltaRio.Utility.Enums.MessageDisplay;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.MessageDisplaySettings.Result
{
    [ExcludeFromCodeCoverage]
    public class WarningModalResult
    {
        public WarningModalReturnType ReturnType { get; set; }
    }
}
