/*
 * Result of a plain message window, carrying only the return type that closed it.
 */
using SeltaRio.Utility.Enums.MessageDisplay;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.MessageDisplaySettings.Result
{
    [ExcludeFromCodeCoverage]
    public class MessageModalResult
    {
        public MessageModalReturnType ReturnType { get; set; }
    }
}
