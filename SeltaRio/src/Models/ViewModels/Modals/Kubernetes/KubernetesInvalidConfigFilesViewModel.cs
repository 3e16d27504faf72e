/*
 * The dialog listing the kubeconfig files that failed validation, with Skip invalid files and Close;
 * FileConfigSelectorService and KubernetesInvalidConfigFilesService use it.
 */
using System.Collections.Generic;
using SeltaRio.Services.Windows.Collectors.Kubernetes;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Kubernetes
{
    public class KubernetesInvalidConfigFilesViewModel
    {
        public string Title { get; set; }
        public List<InvalidKubeFiles> InvalidFiles { get; set; } = new List<InvalidKubeFiles>();
        public ButtonObject SkipInvalidFiles { get; set; }
        public ButtonObject Close { get; set; }
    }
}
