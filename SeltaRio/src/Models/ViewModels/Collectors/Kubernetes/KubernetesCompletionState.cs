/*
 * How a Kubernetes collection ended: three success outcomes, or an unresponsive cluster.
 */
namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public enum KubernetesCompletionState
    {
        SuccessUploadLive,
        SuccessSiokit,
        SuccessExcel,
        ClusterUnresponsive
    }
}
