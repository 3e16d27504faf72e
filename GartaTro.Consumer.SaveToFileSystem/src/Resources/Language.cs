/*
 * Strongly-typed access to Language.resx, in the form of the other parts' generated Language
 * classes, with only the keys this consumer reads.
 */
namespace GartaTro.Consumer.SaveToFileSystem.Resources {
    
    internal class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GartaTro.Consumer.SaveToFileSystem.Resources.Language", typeof(Language).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        internal static string SaveToFileSystem_MakeAsync_Invalid_configuration_object_of_type =>
            ResourceManager.GetString("SaveToFileSystem_MakeAsync_Invalid_configuration_object_of_type", Culture);
        
        internal static string SaveToFilesystemConsumer_CommitAsync_Creating_folder =>
            ResourceManager.GetString("SaveToFilesystemConsumer_CommitAsync_Creating_folder", Culture);
        
        internal static string SaveToFilesystemConsumer_CommitAsync_Saving =>
            ResourceManager.GetString("SaveToFilesystemConsumer_CommitAsync_Saving", Culture);
    }
}
