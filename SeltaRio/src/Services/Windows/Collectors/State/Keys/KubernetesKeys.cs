/*
 * Const keys for Kubernetes state. CompletionState is stored as KubernetesState.
 */
namespace SeltaRio.Services.Windows.Collectors.State.Keys
{
    public static class KubernetesKeys
    {
        public const string CompletionState = "KubernetesState";
        public const string ExcelPath = "KubernetesExcelPath";
    }
}
