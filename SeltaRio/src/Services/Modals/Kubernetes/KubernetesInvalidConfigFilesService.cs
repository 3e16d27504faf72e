/*
 * Prepares the dialog that lists invalid cluster config files, with a skip button and a close
 * button that both close it. When the caller passes a view model, its existing skip command is
 * kept and runs before the close, so the caller's skip handling still happens. With null, a new
 * view model gets a skip button that only closes.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Kubenetes;
using SeltaRio.Models.ViewModels.Modals.Kubernetes;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Services.Modals.Kubernetes
{
    [ExcludeFromCodeCoverage] //Modal Service
    public class KubernetesInvalidConfigFilesService : BaseModalService<KubernetesInvalidConfigFilesController,
        KubernetesInvalidConfigFilesViewModel>
    {
        public KubernetesInvalidConfigFilesService(KubernetesInvalidConfigFilesController controller)
        {
            _controller = controller;
        }

        public KubernetesInvalidConfigFilesViewModel GetViewModel(KubernetesInvalidConfigFilesViewModel vm)
        {
            if (vm == null)
            {
                vm = new KubernetesInvalidConfigFilesViewModel();
                vm.SkipInvalidFiles = new ButtonObject();
                vm.SkipInvalidFiles.SetCommand(_ => _controller.CloseModal());
            }
            else
            {
                // Captured before SetCommand replaces it, so the new handler calls the caller's
                // command and not itself.
                var existingCommand = vm.SkipInvalidFiles.Command;
                vm.SkipInvalidFiles.SetCommand(x =>
                {
                    existingCommand.Execute(x);
                    _controller.CloseModal();
                });
            }

            // The count sits inside Bold markup in the title; for example, two files give a bold
            // (2) after the text.
            vm.Title = $"Invalid Kubeconfig Files <Bold>({vm.InvalidFiles.Count})</Bold>";
            vm.SkipInvalidFiles.Text = "Skip invalid files";
            vm.SkipInvalidFiles.Name = "Kubernetes Skip Invalid Files";

            vm.Close = new ButtonObject();
            vm.Close.SetCommand(_ => _controller.CloseModal());
            vm.Close.Text = "Close";

            return vm;
        }
    }
}
