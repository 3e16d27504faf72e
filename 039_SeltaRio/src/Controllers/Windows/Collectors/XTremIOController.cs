using SeltaRio.Controls.Windows.Collectors;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

using SeltaRio.Controllers.Base;
using SeltaRio.Utility.CustomObjects;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DotNetPLog;

using SeltaRio.Models;
using System.Windows.Controls;


using SeltaRio.Services.Collectors;

using SeltaRio.Services.Net.Rest;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper.Collectors;
using static SeltaRio.Utility.CustomObjects.CustomEnums;

using SeltaRio.Utility.Helper;
using SeltaRio.Utility.Helper.AssetType;
using SeltaRio.Utility;
using SeltaRio.Utility.Interfaces;
using SeltaRio.Utility.Validation;
using SeltaRio.Models.ViewModels.Collectors;
using Collector.UI.Models;
using SeltaRio.Models.ViewModels.Collectors.MigrationCollectorScreen;
using System.Windows.Forms;
using SeltaRio.Services.Collectors.Interfaces;
using SeltaRio.Services.Collectors.Framework;
using System.Security.Policy;
using SeltaRio.Resources.ViewModels.Collectors.Storage;
using GartaTro.Collector.Telemetry;
using SeltaRio.Services.Collectors.SupportBundle;
using System.Runtime.Remoting;
using GartaTro.Collector.Telemetry.ResultParser;
using System.Windows.Threading;
using Collector.UI.Resources;
using SeltaRio.Utility.Messages.Common;
using SeltaRio.Utility.Messages.Common.Table;
using GartaTro.AssetType.SqlServer;
using GartaTro.Collector.Common.XtremIO.XMS;
using SeltaRio.Resources.Services.Collectors.Storage;
using SeltaRio.Resources.Services.Collectors.Storage.Common;
using SeltaRio.Models.ViewModels.Network;
using SeltaRio.Models.ViewModels.Collectors.Storage.Isilon;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Services.Collectors.Storage.Common;
using SeltaRio.Services.Components.Controller;
using SeltaRio.Models.ViewModels.Collectors.Storage.VMAX;
using SeltaRio.Resources.Services.Collectors.State;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Helper;
using SeltaRio.Controls.Pages.Collectors.Common;
using SeltaRio.Utility.CollectorSteps;
using SeltaRio.Controllers.Collectors.Storage.VMAX.New;
using SeltaRio.Controllers.Windows.Collectors.New;
using SeltaRio.Controls.Pages.Collectors.VMAX.LegacyControls;
using SeltaRio.Controls.Pages.Collectors.Storage.VMAX.PowerMaxLegacyControls;
using SeltaRio.Services.Collectors.State.New;
using SeltaRio.Controllers.Windows.Collectors.Storage.VMAX.PowerMaxLegacy;
using SeltaRio.Utility.Messages.Common.CommonConstants;
using SeltaRio.Controllers.Windows.Collectors.GuiDiscovery;
using SeltaRio.Controls.Pages.Collectors.Storage;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Controls.Pages.Collectors;
using static SeltaRio.Utility.Messages.Collectors.CollectorConstants.CollectorPageSubTitle.PackagingSubTitle;
using loggertype = DotNetPLog.Logger;
using static SeltaRio.Utility.CustomObjects.CollectionValidationResults;

namespace SeltaRio.Controllers.Windows.Collectors
{
    /// <summary>
    /// XtremIO wizard. It connects to a remote array instead of using files, then follows the same
    /// livestream, project or backup, and progress steps.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AssetType(CollectionType.XtremIO, CollectionCategory.Storage)]
    public sealed class XTremIOController : AssetTypeBase
    {
        private AddArrayController _addArrayController;

        public override CollectionType AssetType => CollectionType.XtremIO;

        private LivestreamOptionStepController _livestreamOptionStepController ;
        private ProjectNameController _projectNameController ;
        private BackupCollectionController _backupCollectionController ;
        private CollectorRunProgressController _collectorRunProgressController;

        public XTremIOController(CollectorProcessController controller) : base(controller)
        {

        }

        protected override void InitializeStepControllers()
        {
            // The add-array step is built with CollectionType.Avamar even though this controller
            // is for XtremIO.
            _addArrayController = new AddArrayController(CollectionType.Avamar);
            AddPanel(_addArrayController.Panel);

            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);

            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);

            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);

            // Backup view model is loaded with empty values so the panel has a model before it is
            // shown.
            _backupCollectionController.LoadViewModel(ProgressStatus.None, null, CollectionType.None);

            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // Shared through settings so other code can reach the run progress step for this
            // collection.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;


            // Registers the backup and project name steps with SetSteps.
            SetSteps(_backupCollectionController, _projectNameController);
        }

        protected override void StepChainOfResponsibility()
        {
            _addArrayController
                .SetChainLinks(_livestreamOptionStepController, null);

            // The add-array step is marked not active after its links are set.
            _addArrayController.SetStepActive(false);


            // Livestream goes to project naming, or else to backup; both lead to run progress.
            _livestreamOptionStepController
               .SetChainLinks(_projectNameController, _backupCollectionController);

            _projectNameController
               .SetChainLinks(_collectorRunProgressController, null);
              
            
            _backupCollectionController
               .SetChainLinks(_collectorRunProgressController, null);
        }

        /// <summary>
        /// Registers the connection helper's current target as a remote XtremIO target, which is
        /// how this array type is reached in place of files.
        /// </summary>
        public override void StartConnection()
        {
            TargetManager targetManager = TargetManager.Instance;
            // Needs a current target to be set on ConnectionHelper before this is called.
            targetManager.AddRemoteTarget(SingeltonBase<ConnectionHelper>.Instance.CurrentTarget.Name, TargetProtocol.XtremIo);
        }
    }
}
