/*
 * Lists Kubernetes config files that could not be used. The window binds the view model returned
 * by the service, and the title is written separately with semi-bold formatting.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Kubernetes;
using SeltaRio.Models.ViewModels.Modals.Kubernetes;
using SeltaRio.Services.Modals.Kubernetes;
using SeltaRio.Utility;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SeltaRio.Controllers.Modals.Kubenetes
{
    [ExcludeFromCodeCoverage]
    public class KubernetesInvalidConfigFilesController : BaseModalController<KubernetesInvalidConfigFilesModal, KubernetesInvalidConfigFilesService>
    {
        public KubernetesInvalidConfigFilesController(KubernetesInvalidConfigFilesViewModel vm) : base()
        {
            _service = new KubernetesInvalidConfigFilesService(this);

            _modal = new KubernetesInvalidConfigFilesModal()
            {
                DataContext = _service.GetViewModel(vm)
            };
            // The title comes from the vm argument, not from the service's returned view model, so
            // a change the service makes to the title does not show here.
            _modal.InvalidFileTitle.AddTextWithBold(vm.Title, FontWeights.SemiBold);
        }
    }
}
