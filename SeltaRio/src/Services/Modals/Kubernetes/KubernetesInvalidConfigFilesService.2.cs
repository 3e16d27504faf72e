/*
 * Prepares the invalid-kubeconfig modal, either from a fresh view model or from one a caller has
 * filled. With a caller's view model, the Skip button's existing command is kept and chained, so
 * it runs first and the modal then closes. A fresh view model gets a Skip command that only
 * closes. Both paths set the title from the count of invalid files and add a new Close button.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SeltaRio.Controllers.Modals.Kubenetes;
using SeltaRio.Models.ViewModels.Modals.Kubernetes;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Services.Modals.Kubernetes
{
    [ExcludeFromCodeCoverage]
    public class KubernetesInvalidConfigFilesService : BaseModalService<KubernetesInvalidConfigFilesController, KubernetesInvalidConfigFilesViewModel>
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
                // The command is captured before SetCommand replaces it, so the new lambda still
                // calls the caller's action. A caller's view model must already hold
                // SkipInvalidFiles with a command.
                var existingCommand = vm.SkipInvalidFiles.Command;
                vm.SkipInvalidFiles.SetCommand(x =>
                {
                    existingCommand.Execute(x);
                    _controller.CloseModal();
                });
            }

            // For example, three invalid files give the title "Invalid Kubeconfig Files (3)" with
            // the count in Bold markup. InvalidFiles is read on both paths, so it must be
            // non-null.
            vm.Title = string.Format("Invalid Kubeconfig Files <Bold>({0})</Bold>", vm.InvalidFiles.Count);
            vm.SkipInvalidFiles.Text = "Skip invalid files";
            vm.SkipInvalidFiles.Name = "Kubernetes Skip Invalid Files";
            vm.Close = new ButtonObject();
            vm.Close.SetCommand(x => _controller.CloseModal());
            vm.Close.Text = "Close";

            return vm;
        }
    }
}
