/*
 * Assembles the WelleVex flow from three steps that SetCustomControllers builds and keeps in
 * fields: an options choice, a folder selection and a connection page. Each of them gets the base
 * state manager except the options page, which takes none. RunFlow makes the options step branch
 * to folder selection or to connection, sends both branches on to upload options and then calls
 * CommonFlow. SetCustomControllers must therefore have run before RunFlow.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.Data_Protection.WelleVex;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.DataProtection.WelleVex
{
    /// <summary>
    /// Registers this controller for the WelleVex collection type.
    /// </summary>
    [AssetType(CollectionType.WelleVex, CollectionCategory.DataProtection, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public sealed class WelleVexController : BaseController
    {

        #region Component Controllers
        private WelleVexOptionsSelectionController _welleVexOptionsSelectionController;
        private WelleVexFolderSelectionController _datadomianFolderSelectionController;
        private WelleVexConnectionController _welleVexConnectionController;

        #endregion

        #region Public Methods
        public override CollectionType AssetType => CollectionType.WelleVex;

        #endregion

        #region Constructors

        public WelleVexController(CollectorProcessController controller) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
        }

        #endregion

        #region Protect Methods
        protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
        {
            _welleVexOptionsSelectionController = new WelleVexOptionsSelectionController();
            _datadomianFolderSelectionController = new WelleVexFolderSelectionController(_stateManager);
            _welleVexConnectionController = new WelleVexConnectionController(_stateManager);



            // The list holds the same instances stored in the fields, so RunFlow links the very
            // objects handed to the base class.
            return new List<CustomLinkedListController>
                {
                    _welleVexOptionsSelectionController,
                    _datadomianFolderSelectionController,
                    _welleVexConnectionController
                };
        }

        protected override void RunFlow()
        {
            _welleVexOptionsSelectionController.SetChainLinks(_datadomianFolderSelectionController, _welleVexConnectionController);
            _datadomianFolderSelectionController.SetChainLinks(_uploadOptionsController);
            _welleVexConnectionController.SetChainLinks(_uploadOptionsController);
            CommonFlow();
        }


        #endregion
    }
}
