namespace GartaTro.AssetType.Nutanix.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Language() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GartaTro.AssetType.Nutanix.Resources.Language", typeof(Language).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AssetTypeDescription {
            get {
                return ResourceManager.GetString("AssetTypeDescription", resourceCulture);
            }
        }
        
        internal static string GatherAsync_Complete {
            get {
                return ResourceManager.GetString("GatherAsync_Complete", resourceCulture);
            }
        }
        
        internal static string GatherAsync_Downloading_Archive {
            get {
                return ResourceManager.GetString("GatherAsync_Downloading_Archive", resourceCulture);
            }
        }
        
        internal static string GatherAsync_Gathering_Array_Performance {
            get {
                return ResourceManager.GetString("GatherAsync_Gathering_Array_Performance", resourceCulture);
            }
        }
        
        internal static string GatherAsync_Gathering_Host_List {
            get {
                return ResourceManager.GetString("GatherAsync_Gathering_Host_List", resourceCulture);
            }
        }
        
        internal static string GatherAsync_Gathering_Version {
            get {
                return ResourceManager.GetString("GatherAsync_Gathering_Version", resourceCulture);
            }
        }
        
        internal static string GatherAsync_Gathering_Volumes {
            get {
                return ResourceManager.GetString("GatherAsync_Gathering_Volumes", resourceCulture);
            }
        }
        
        internal static string GatherAsync_Gathering_Volumes_Performance {
            get {
                return ResourceManager.GetString("GatherAsync_Gathering_Volumes_Performance", resourceCulture);
            }
        }
        
        internal static string InitializationCallback_Connected {
            get {
                return ResourceManager.GetString("InitializationCallback_Connected", resourceCulture);
            }
        }
    }
}
