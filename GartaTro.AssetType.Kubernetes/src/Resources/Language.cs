/*
 * The assembly's string table (Language.resx, embedded as GartaTro.AssetType.Kubernetes.Resources.Language),
 * one static property per key.
 */
namespace GartaTro.AssetType.Kubernetes.Resources
{
    internal class Language
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("GartaTro.AssetType.Kubernetes.Resources.Language", typeof(Language).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Completed.
        /// </summary>
        internal static string GatherAsync_Complete
        {
            get
            {
                return ResourceManager.GetString("GatherAsync_Complete");
            }
        }
    }
}
