/*
 * Carries how a message modal was closed; MessageModalService sets it to Quit from its quit
 * button.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Enums.MessageDisplay;

namespace SeltaRio.Models.MessageDisplaySettings.Result
{
    [ExcludeFromCodeCoverage]
    public class MessageModalResult
    {
        public MessageModalReturnType ReturnType { get; set; }
    }
}
