/*
 * The service of CollectorRunProgressControllerV2. The V2 step shows the same run progress screen,
 * so it is CollectorRunProgressService made from the V2 step and the state manager.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Services.Collectors.Common
{
    public class CollectorRunProgressServiceV2 : CollectorRunProgressService
    {
        public CollectorRunProgressServiceV2(CollectorRunProgressControllerV2 controller, IStateManager stateManager) : base(null)
        {
        }
    }
}
