/*
 * Sets up SAN Health storage collection as a single information step. InitializeStepControllers
 * creates that one step and adds its panel. StepChainOfResponsibility gives it no links and only
 * calls SetStepActive with false. StartConnection is empty, so nothing here opens a connection or
 * adds a target.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Services.Windows.Collectors.Storage.SANHealth;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.Storage.SANHealth
{
    [AssetType(CollectionType.SANHealth, CollectionCategory.Storage)]
    [ExcludeFromCodeCoverage]
    public sealed class SANHealthController : AssetTypeBase
    {
        #region ControllerInstances

        InformationController _informationController;

        #endregion

        #region Properties
        public override CollectionType AssetType => CollectionType.SANHealth;

        #endregion

        #region Constructor

        public SANHealthController(CollectorProcessController controller) : base(controller)
        {
        }

        #endregion

        #region Methods

        #region IControllerBase Methods
        /// <summary>
        /// Intentionally does no work, so a call to StartConnection for this asset type has no
        /// effect.
        /// </summary>
        public override void StartConnection()
        {
        }

        protected override void InitializeStepControllers()
        {
            _informationController = new InformationController();
            AddPanel(_informationController.Panel);

        }

        /// <summary>
        /// Depends on InitializeStepControllers having run, since it uses the field set there.
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            #region Step Linking

            _informationController.SetStepActive(false);
            #endregion
        }

        #endregion

        #endregion
    }
}
