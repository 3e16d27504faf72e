/*
 * Registers the SQL Server workload collector. It supplies two custom steps, collection method
 * followed by connection, the second of which is built with the base class's state manager and a
 * logger named after this class.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.Workloads.SqlServer;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Common.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Workloads.SqlServer
{
    [AssetType(CollectionType.SqlServer, CollectionCategory.Workloads)]
    [ExcludeFromCodeCoverage]
    public class SqlServerController : BaseController
    {
        public override CollectionType AssetType => CollectionType.SqlServer;

        /// <summary>
        /// Initialized before the base constructor runs, so it is ready if SetCustomControllers is
        /// called during base construction.
        /// </summary>
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(SqlServerController));
        public SqlServerController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        /// <summary>
        /// Builds new controllers on each call and returns them in this order: collection method,
        /// then connection.
        /// </summary>
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            return new List<CustomLinkedListController>
            {
                new SqlServerCollectionMethodController(),
                new SqlServerConnectionController(_stateManager,_tracer),
            };
        }
    }
}
