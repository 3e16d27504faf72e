/*
 * The strongly-typed string table of this asset type, read from Language.resx, whose texts are the
 * plainest form of each key.
 */
namespace GartaTro.AssetType.Dossier.Resources {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GartaTro.AssetType.Dossier.Resources.Language", typeof(Language).Assembly);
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
        ///   Looks up a localized string similar to Connected.
        /// </summary>
        internal static string InitializationCallback_Connected {
            get {
                return ResourceManager.GetString("InitializationCallback_Connected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gathering version.
        /// </summary>
        internal static string GatherAsync_Gathering_Version {
            get {
                return ResourceManager.GetString("GatherAsync_Gathering_Version", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Complete.
        /// </summary>
        internal static string GatherAsync_Complete {
            get {
                return ResourceManager.GetString("GatherAsync_Complete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Access denied.
        /// </summary>
        internal static string AccessDeniedWarningTitle {
            get {
                return ResourceManager.GetString("AccessDeniedWarningTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Access to this path was denied..
        /// </summary>
        internal static string AccessDeniedWarningMessage {
            get {
                return ResourceManager.GetString("AccessDeniedWarningMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum attempts to test compression exceeded.
        /// </summary>
        internal static string MaximumAttemptsCompressionWarningTitle {
            get {
                return ResourceManager.GetString("MaximumAttemptsCompressionWarningTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Too many compression tests failed, so this file was not tested for compression..
        /// </summary>
        internal static string MaximumAttemptsCompressionWarningMessage {
            get {
                return ResourceManager.GetString("MaximumAttemptsCompressionWarningMessage", resourceCulture);
            }
        }
    }
}
