/*
 * Names four end states: three kinds of success and an unresponsive cluster.
 */
namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public enum KubernetesCompletionState
    {
        SuccessUploadLive,
        SuccessSiokit,
        SuccessExcel,
        ClusterUnresponsive,
    }
}
