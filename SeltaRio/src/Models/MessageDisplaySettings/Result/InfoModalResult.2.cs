/*
 * Carries how an info modal was closed, as a single InfoModalReturnType value.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Utility.Enums.MessageDisplay;

namespace SeltaRio.Models.MessageDisplaySettings.Result
{
    [ExcludeFromCodeCoverage]
    public class InfoModalResult
    {
        public InfoModalReturnType ReturnType { get; set; }
    }
}
