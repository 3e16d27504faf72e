/*
 * Result of an error window: the return type that closed it, plus the IgnoreError flag.
 */
using SeltaRio.Utility.Enums.MessageDisplay;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.MessageDisplaySettings.Result
{
    [ExcludeFromCodeCoverage]
    public class ErrorModalResult
    {
        public ErrorModalReturnType ReturnType { get; set; }
        public bool IgnoreError { get; set; }
    }
}
