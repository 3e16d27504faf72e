/*
 * Registers the Oracle workload collector, whose only custom step is the Oracle connection
 * controller built with the base class's state manager and a logger tagged with this class's name.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.OracleDatabase;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Common.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.OracleDatabase
{
    [AssetType(CollectionType.Oracle, CollectionCategory.Workloads)]
    [ExcludeFromCodeCoverage]
    public sealed class OracleDatabaseController : BaseController
    {
        public override CollectionType AssetType => CollectionType.Oracle;

        /// <summary>
        /// Field initializers run before the base constructor, so this logger already exists if the
        /// base class calls SetCustomControllers during construction.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(OracleDatabaseController));
        public OracleDatabaseController(CollectorProcessController controller) : base(controller)
        {
            // Runs after base(controller) has received the argument, so a null reaches the base
            // constructor before this check.
            Enforce.NotNull(controller, nameof(controller));
        }

        /// <summary>
        /// Returns a new one-item list on each call, so each call also builds a new connection
        /// controller.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>
            {
                new OracleDatabaseConnectionController(_stateManager, _tracer)
            };
        }
    }
}
