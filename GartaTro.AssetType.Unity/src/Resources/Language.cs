/*
 * Strongly-typed access to Language.resx, in the form of the other parts' generated Language
 * classes, with only the keys this adaptor reads.
 */
namespace GartaTro.AssetType.Unity.Resources {
    
    internal class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GartaTro.AssetType.Unity.Resources.Language", typeof(Language).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        internal static string GatherAsync_Complete =>
            ResourceManager.GetString("GatherAsync_Complete", Culture);
        
        internal static string InitializationCallback_Connected =>
            ResourceManager.GetString("InitializationCallback_Connected", Culture);
        
        internal static string UnityTotalFileSizeTooBig =>
            ResourceManager.GetString("UnityTotalFileSizeTooBig", Culture);
    }
}
