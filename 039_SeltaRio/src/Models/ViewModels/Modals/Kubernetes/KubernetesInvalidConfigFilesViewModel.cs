/*
 * Backs the modal that lists the KubeConfig files validation rejected. Written from
 * KubernetesInvalidConfigFilesService and FileConfigSelectorService.
 */
using System.Collections.Generic;
using SeltaRio.Services.Windows.Collectors.Kubernetes;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Kubernetes
{
    public class KubernetesInvalidConfigFilesViewModel
    {
        public string Title { get; set; }
        public List<InvalidKubeFiles> InvalidFiles { get; set; }
        public ButtonObject SkipInvalidFiles { get; set; }
        public ButtonObject Close { get; set; }
    }
}
