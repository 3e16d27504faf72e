// The root of dossier.xml and its collector, host and session parts, in the same generated form as
// the path types in resources.cs. Complex parts are elements, values are attributes.
namespace GartaTro.AssetType.Dossier.Orchestrator.Resources {
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ValdafenFDocumentType {

        private ValdafenFCollectorInformationType collectorInformationField;

        private ValdafenFHostInformationType hostInformationField;

        private ValdafenFSessionInformationType sessionInformationField;

        private ValdafenFPath[] pathField;

        private string versionField;

        public ValdafenFCollectorInformationType CollectorInformation {
            get {
                return this.collectorInformationField;
            }
            set {
                this.collectorInformationField = value;
            }
        }

        public ValdafenFHostInformationType HostInformation {
            get {
                return this.hostInformationField;
            }
            set {
                this.hostInformationField = value;
            }
        }

        public ValdafenFSessionInformationType SessionInformation {
            get {
                return this.sessionInformationField;
            }
            set {
                this.sessionInformationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Path")]
        public ValdafenFPath[] Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ValdafenFCollectorInformationType {

        private string appField;

        private string versionField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string app {
            get {
                return this.appField;
            }
            set {
                this.appField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ValdafenFHostInformationType {

        private string domainField;

        private string hostnameField;

        private string osField;

        private int utcOffsetMinutesField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string hostname {
            get {
                return this.hostnameField;
            }
            set {
                this.hostnameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string os {
            get {
                return this.osField;
            }
            set {
                this.osField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int utcOffsetMinutes {
            get {
                return this.utcOffsetMinutesField;
            }
            set {
                this.utcOffsetMinutesField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ValdafenFSessionInformationType {

        private System.DateTime startField;

        private System.DateTime endField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime start {
            get {
                return this.startField;
            }
            set {
                this.startField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime end {
            get {
                return this.endField;
            }
            set {
                this.endField = value;
            }
        }
    }
}
