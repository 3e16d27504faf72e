/*
 * Runs the XtremIO collection wizard. The add-array step leads to the livestream option, which
 * branches to either project naming or backup, and both branches end at run progress.
 * StartConnection registers a remote target named after the current connection target, using the
 * XtremIo protocol.
 */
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

using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;

using SeltaRio.Utility.Helper;
using SeltaRio.Utility.Helper.AssetType;
using SeltaRio.Utility;
using SeltaRio.Utility.Interfaces;
using SeltaRio.Utility.Validation;
using SeltaRio.Models.ViewModels.Collectors;
using Collector.UI.Models;
using System.Windows.Forms;
using System.Security.Policy;
using GartaTro.Collector.Telemetry;
using System.Runtime.Remoting;
using System.Windows.Threading;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Helper;
using SeltaRio.Controls.Pages.Collectors.Storage;
using SeltaRio.Controls.Pages.Collectors;

namespace SeltaRio.Controllers.Windows.Collectors
{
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
            _addArrayController = new AddArrayController(CollectionType.XtremIO);
            AddPanel(_addArrayController.Panel);

            _livestreamOptionStepController = new LivestreamOptionStepController();
            AddPanel(_livestreamOptionStepController.Panel);

            _projectNameController = new ProjectNameController();
            AddPanel(_projectNameController.Panel);

            _backupCollectionController = new BackupCollectionController();
            AddPanel(_backupCollectionController.Panel);

            // Here LoadViewModel receives an explicit null and CollectionType.None in addition to
            // the status.
            _backupCollectionController.LoadViewModel(ProgressStatus.None, null, CollectionType.None);

            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);
            // The progress step is published through shared settings, as in the other collection
            // wizards.
            AppRunner.Settings.CollectorRunProgressController = _collectorRunProgressController;


            // SetSteps receives the same two steps that the livestream option branches to.
            SetSteps(_backupCollectionController, _projectNameController);
        }

        protected override void StepChainOfResponsibility()
        {
            _addArrayController
                .SetChainLinks(_livestreamOptionStepController, null);

            // The add-array step heads the chain and is the only step passed to SetStepActive.
            _addArrayController.SetStepActive(false);


            // The livestream step has two onward links, project name and backup, and both end at
            // run progress.
            _livestreamOptionStepController
               .SetChainLinks(_projectNameController, _backupCollectionController);

            _projectNameController
               .SetChainLinks(_collectorRunProgressController, null);
              
            
            _backupCollectionController
               .SetChainLinks(_collectorRunProgressController, null);
        }

        public override void StartConnection()
        {
            TargetManager targetManager = TargetManager.Instance;
            // The target name is read from ConnectionHelper's current target, so a target must
            // already be current when this method runs.
            targetManager.AddRemoteTarget(SingeltonBase<ConnectionHelper>.Instance.CurrentTarget.Name, TargetProtocol.XtremIo);
        }
    }
}
