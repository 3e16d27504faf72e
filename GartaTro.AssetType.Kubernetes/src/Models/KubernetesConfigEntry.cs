namespace GartaTro.AssetType.Kubernetes.Models
{
    /// <summary>
    /// One kubeconfig handed to the adaptor: Id names it (the program uses the file's full path) and
    /// Content is the YAML text itself.
    /// </summary>
    public class KubernetesConfigEntry
    {
        public string Id { get; set; }

        public string Content { get; set; }
    }
}
