namespace GartaTro.AssetType.Dossier.Orchestrator.Resources {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dell.com/DPACKF.xsd")]
    public partial class ValdafenFPath {
        
        private string backendCompressionField;
        
        private ValdafenFTimeBucketType[] byAccessedField;
        
        private ValdafenFTimeBucketType[] byCreatedField;
        
        private ValdafenFTimeBucketType[] byModifiedField;
        
        private ValdafenFSizeBucketType[] bySizeField;
        
        private long compressedSizeOfFilesTestedForCompressibilityField;
        
        private string compressibilityField;
        
        private int dedupErrorsField;
        
        private long dedupEstimateField;
        
        private long dedupTestSizeField;
        
        private int directoryErrorsField;
        
        private bool directoryErrorsFieldSpecified;
        
        private System.DateTime endTimeField;
        
        private int fileErrorsField;
        
        private bool fileErrorsFieldSpecified;
        
        private long filesTestedForCompressibilityField;
        
        private long filesTestedForDedupField;
        
        private ValdafenFKnownExtensionCategoryType[] knownExtensionsField;
        
        private long numberOfCompressedFilesField;
        
        private long numberOfFilesField;
        
        private string pathField;
        
        private long sizeOfCompressedFilesField;
        
        private long sizeOfFilesField;
        
        private long sizeOfFilesTestedForCompressibilityField;
        
        private System.DateTime startTimeField;
        
        private int testForCompressibilityErrorsField;
        
        private bool testForDedupField;
        
        private ValdafenFExtensionType[] topExtensionsField;
        
        [System.Xml.Serialization.XmlElementAttribute("BySize")]
        public ValdafenFSizeBucketType[] BySize {
            get {
                return this.bySizeField;
            }
            set {
                this.bySizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ByCreated")]
        public ValdafenFTimeBucketType[] ByCreated {
            get {
                return this.byCreatedField;
            }
            set {
                this.byCreatedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ByAccessed")]
        public ValdafenFTimeBucketType[] ByAccessed {
            get {
                return this.byAccessedField;
            }
            set {
                this.byAccessedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ByModified")]
        public ValdafenFTimeBucketType[] ByModified {
            get {
                return this.byModifiedField;
            }
            set {
                this.byModifiedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TopExtensions")]
        public ValdafenFExtensionType[] TopExtensions {
            get {
                return this.topExtensionsField;
            }
            set {
                this.topExtensionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("KnownExtensions")]
        public ValdafenFKnownExtensionCategoryType[] KnownExtensions {
            get {
                return this.knownExtensionsField;
            }
            set {
                this.knownExtensionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfFiles {
            get {
                return this.numberOfFilesField;
            }
            set {
                this.numberOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfFiles {
            get {
                return this.sizeOfFilesField;
            }
            set {
                this.sizeOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime startTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime endTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfCompressedFiles {
            get {
                return this.numberOfCompressedFilesField;
            }
            set {
                this.numberOfCompressedFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfCompressedFiles {
            get {
                return this.sizeOfCompressedFilesField;
            }
            set {
                this.sizeOfCompressedFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long filesTestedForCompressibility {
            get {
                return this.filesTestedForCompressibilityField;
            }
            set {
                this.filesTestedForCompressibilityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfFilesTestedForCompressibility {
            get {
                return this.sizeOfFilesTestedForCompressibilityField;
            }
            set {
                this.sizeOfFilesTestedForCompressibilityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long compressedSizeOfFilesTestedForCompressibility {
            get {
                return this.compressedSizeOfFilesTestedForCompressibilityField;
            }
            set {
                this.compressedSizeOfFilesTestedForCompressibilityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int testForCompressibilityErrors {
            get {
                return this.testForCompressibilityErrorsField;
            }
            set {
                this.testForCompressibilityErrorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string backendCompression {
            get {
                return this.backendCompressionField;
            }
            set {
                this.backendCompressionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool testForDedup {
            get {
                return this.testForDedupField;
            }
            set {
                this.testForDedupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long filesTestedForDedup {
            get {
                return this.filesTestedForDedupField;
            }
            set {
                this.filesTestedForDedupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int dedupErrors {
            get {
                return this.dedupErrorsField;
            }
            set {
                this.dedupErrorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long dedupEstimate {
            get {
                return this.dedupEstimateField;
            }
            set {
                this.dedupEstimateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long dedupTestSize {
            get {
                return this.dedupTestSizeField;
            }
            set {
                this.dedupTestSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string compressibility {
            get {
                return this.compressibilityField;
            }
            set {
                this.compressibilityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int fileErrors {
            get {
                return this.fileErrorsField;
            }
            set {
                this.fileErrorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fileErrorsSpecified {
            get {
                return this.fileErrorsFieldSpecified;
            }
            set {
                this.fileErrorsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int directoryErrors {
            get {
                return this.directoryErrorsField;
            }
            set {
                this.directoryErrorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool directoryErrorsSpecified {
            get {
                return this.directoryErrorsFieldSpecified;
            }
            set {
                this.directoryErrorsFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dell.com/DPACKF.xsd")]
    public partial class ValdafenFSizeBucketType {
        
        private long maxFileSizeField;
        
        private long numberOfCompressedFilesField;
        
        private long numberOfFilesField;
        
        private long sizeOfCompressedFilesField;
        
        private long sizeOfFilesField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long maxFileSize {
            get {
                return this.maxFileSizeField;
            }
            set {
                this.maxFileSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfFiles {
            get {
                return this.numberOfFilesField;
            }
            set {
                this.numberOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfFiles {
            get {
                return this.sizeOfFilesField;
            }
            set {
                this.sizeOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfCompressedFiles {
            get {
                return this.numberOfCompressedFilesField;
            }
            set {
                this.numberOfCompressedFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfCompressedFiles {
            get {
                return this.sizeOfCompressedFilesField;
            }
            set {
                this.sizeOfCompressedFilesField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dell.com/DPACKF.xsd")]
    public partial class ValdafenFTimeBucketType {
        
        private int ageInHoursField;
        
        private long numberOfCompressedFilesField;
        
        private long numberOfFilesField;
        
        private ValdafenFSizeBucketType[] sizeBucketField;
        
        private long sizeOfCompressedFilesField;
        
        private long sizeOfFilesField;
        
        [System.Xml.Serialization.XmlElementAttribute("SizeBucket")]
        public ValdafenFSizeBucketType[] SizeBucket {
            get {
                return this.sizeBucketField;
            }
            set {
                this.sizeBucketField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ageInHours {
            get {
                return this.ageInHoursField;
            }
            set {
                this.ageInHoursField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfFiles {
            get {
                return this.numberOfFilesField;
            }
            set {
                this.numberOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfFiles {
            get {
                return this.sizeOfFilesField;
            }
            set {
                this.sizeOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfCompressedFiles {
            get {
                return this.numberOfCompressedFilesField;
            }
            set {
                this.numberOfCompressedFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfCompressedFiles {
            get {
                return this.sizeOfCompressedFilesField;
            }
            set {
                this.sizeOfCompressedFilesField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dell.com/DPACKF.xsd")]
    public partial class ValdafenFExtensionType {
        
        private string extensionField;
        
        private long numberOfCompressedFilesField;
        
        private long numberOfFilesField;
        
        private long sizeOfCompressedFilesField;
        
        private long sizeOfFilesField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfFiles {
            get {
                return this.numberOfFilesField;
            }
            set {
                this.numberOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfFiles {
            get {
                return this.sizeOfFilesField;
            }
            set {
                this.sizeOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfCompressedFiles {
            get {
                return this.numberOfCompressedFilesField;
            }
            set {
                this.numberOfCompressedFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfCompressedFiles {
            get {
                return this.sizeOfCompressedFilesField;
            }
            set {
                this.sizeOfCompressedFilesField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dell.com/DPACKF.xsd")]
    public partial class ValdafenFKnownExtensionCategoryType {
        
        private string categoryField;
        
        private long numberOfCompressedFilesField;
        
        private long numberOfFilesField;
        
        private long sizeOfCompressedFilesField;
        
        private long sizeOfFilesField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfFiles {
            get {
                return this.numberOfFilesField;
            }
            set {
                this.numberOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfFiles {
            get {
                return this.sizeOfFilesField;
            }
            set {
                this.sizeOfFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long numberOfCompressedFiles {
            get {
                return this.numberOfCompressedFilesField;
            }
            set {
                this.numberOfCompressedFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long sizeOfCompressedFiles {
            get {
                return this.sizeOfCompressedFilesField;
            }
            set {
                this.sizeOfCompressedFilesField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://dpackf.dell.com/KnownExtensions.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://dpackf.dell.com/KnownExtensions.xsd", IsNullable=false)]
    public partial class ExtensionCategories {
        
        private KnownExtensionCategory[] extensionCategoryField;
        
        [System.Xml.Serialization.XmlElementAttribute("ExtensionCategory")]
        public KnownExtensionCategory[] ExtensionCategory {
            get {
                return this.extensionCategoryField;
            }
            set {
                this.extensionCategoryField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dpackf.dell.com/KnownExtensions.xsd")]
    public partial class KnownExtensionCategory {
        
        private string categoryNameField;
        
        private ExtensionType[] extensionField;
        
        [System.Xml.Serialization.XmlElementAttribute("Extension")]
        public ExtensionType[] Extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string categoryName {
            get {
                return this.categoryNameField;
            }
            set {
                this.categoryNameField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dpackf.dell.com/KnownExtensions.xsd")]
    public partial class ExtensionType {
        
        private string descriptionField;
        
        private string extField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ext {
            get {
                return this.extField;
            }
            set {
                this.extField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }
}
