/*
 * Result of an information window, carrying only the return type that closed it.
 */
using SeltaRio.Utility.Enums.MessageDisplay;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.MessageDisplaySettings.Result
{
    [ExcludeFromCodeCoverage]
    public class InfoModalResult
    {
        public InfoModalReturnType ReturnType { get; set; }
    }
}
