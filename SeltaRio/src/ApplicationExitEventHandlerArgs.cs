/*
 * Holds an exit code, flags for confirmed cancellation and for whether the event was handled, and
 * a list of asset type controllers.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Utility.Enums;
using System.Collections.Generic;

namespace SeltaRio
{
    public class ApplicationExitEventHandlerArgs
    {
        public ApplicationExitEventHandlerArgs()
        {
            // Starts as an empty list rather than null, so callers can add to it directly.
            HandlingAllowedBy = new List<IAssetTypeController>();
        }
        public ExitCodes ExitCode { get; set; }
        public bool DidUserConfirmCancellation { get; set; }
        public bool IsEventHandled { get; set; }
        public List<IAssetTypeController> HandlingAllowedBy { get; set; }
    }
}
