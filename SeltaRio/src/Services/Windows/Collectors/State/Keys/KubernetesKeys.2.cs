/*
 * Holds the constant string keys for Kubernetes completion state and the Excel path.
 */
namespace SeltaRio.Services.Windows.Collectors.State.Keys
{
    public static class KubernetesKeys
    {
        public const string CompletionState = "KubernetesState";
        public const string ExcelPath = "KubernetesExcelPath";
    }
}
