/*
 * The strongly-typed string table of this consumer, read from Language.resx, whose texts are the
 * plainest form of each key.
 */
namespace GartaTro.Consumer.SaveToZip.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Language() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GartaTro.Consumer.SaveToZip.Resources.Language", typeof(Language).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid configuration object of type {0}.
        /// </summary>
        internal static string SaveToZip_MakeAsync_Invalid_configuration_object_of_type {
            get {
                return ResourceManager.GetString("SaveToZip_MakeAsync_Invalid_configuration_object_of_type", resourceCulture);
            }
        }
    }
}
