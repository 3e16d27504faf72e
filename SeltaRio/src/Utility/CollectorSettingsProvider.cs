/*
 * A custom SettingsProvider that keeps user-scoped application settings in a user.config XML file
 * in the application folder. The document is loaded once and cached, and all reads and writes go
 * through the LocalApplicationSettings node under the root, where each value is a setting element
 * whose name attribute is the property name. Missing nodes are created on demand, and an
 * unreadable or rootless file is replaced in memory by an empty document, which is written back on
 * the next save.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using static SeltaRio.Utility.Classes.AppSettings;

namespace SeltaRio.Utility
{
    public sealed class CollectorSettingsProvider : SettingsProvider
    {
        private const string _rootNodeName = "GartaTroCollectionSettings";
        private const string _localSettingsNodeName = "LocalApplicationSettings";
        private const string _className = nameof(CollectorSettingsProvider);

        /// <summary>
        /// Cached document; it stays null until _rootDocument first runs, and Reset saves through
        /// it, relying on _localSettingsNode having loaded it just before.
        /// </summary>
        private XmlDocument _xmlDocument;

        private string _filePath
        {
            get
            {
                return Path.Combine(InfoSettings.APP_FOLDER_LOCATION, "user.config");
            }
        }

        private XmlNode _localSettingsNode
        {
            get
            {
                // The returned node is GartaTroUserSettings under LocalApplicationSettings, both
                // created if absent, so callers always get a node to read from or append to.
                XmlNode localSettingsNode = GetSettingsNode(_localSettingsNodeName);
                XmlNode userSettingsNode = localSettingsNode.SelectSingleNode(UserSettingsNodeName);
                if (userSettingsNode == null)
                {
                    userSettingsNode = _rootDocument.CreateElement(UserSettingsNodeName);
                    localSettingsNode.AppendChild(userSettingsNode);
                }
                return userSettingsNode;
            }
        }

        private XmlNode _rootNode
        {
            get
            {
                return _rootDocument.SelectSingleNode(_rootNodeName);
            }
        }

        private XmlDocument _rootDocument
        {
            get
            {
                // Load failures are logged and not rethrown; the empty XmlDocument left behind has
                // no root, so the check below swaps in a blank document.
                if (_xmlDocument == null)
                {
                    try
                    {
                        _xmlDocument = new XmlDocument();
                        _xmlDocument.Load(_filePath);
                    }
                    catch (Exception e)
                    {
                        AppRunner.Trace.Error(e.Message);
                    }

                    // A file that parses but lacks the expected root element is also discarded in
                    // memory and overwritten on the next save.
                    if (_xmlDocument.SelectSingleNode(_rootNodeName) != null)
                    {
                        return _xmlDocument;
                    }

                    _xmlDocument = GetBlankXmlDocument();
                }
                return _xmlDocument;
            }
        }

        private string UserSettingsNodeName
        {
            get { return "GartaTroUserSettings"; }
        }

        public override string ApplicationName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            }
            set
            {
            }
        }

        public override string Name
        {
            get
            {
                return _className;
            }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            // The name passed in is replaced with this provider's own Name.
            base.Initialize(Name, config);
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            foreach (SettingsPropertyValue settingsPropertyValue in collection)
            {
                // Application-scoped values are skipped, so only properties carrying
                // UserScopedSettingAttribute ever reach the file.
                if (IsUserScoped(settingsPropertyValue.Property))
                {
                    SetValue(settingsPropertyValue);
                }
            }
            try
            {
                // The whole document is saved after each batch; a write failure is only logged, so
                // the changes stay in memory without reaching disk.
                _rootDocument.Save(_filePath);
            }
            catch (Exception e)
            {
                AppRunner.Trace.Error(e.Message);
            }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var svc = new SettingsPropertyValueCollection();
            foreach (SettingsProperty settingsProperty in collection)
            {
                // Every requested property gets a value, application-scoped ones included, read
                // from the file when present and otherwise taken from its default as text.
                svc.Add(new SettingsPropertyValue(settingsProperty) { SerializedValue = GetValue(settingsProperty) });
            }
            return svc;
        }

        public XmlDocument GetBlankXmlDocument()
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", string.Empty));
            xmlDocument.AppendChild(xmlDocument.CreateElement(_rootNodeName));
            return xmlDocument;
        }

        public void Reset(SettingsContext context)
        {
            // RemoveAll clears the child settings and attributes of the user node, and the emptied
            // file is saved at once; save errors are not caught here.
            _localSettingsNode.RemoveAll();
            _xmlDocument.Save(_filePath);
        }

        private void SetValue(SettingsPropertyValue propertyValue)
        {
            var userNode = _localSettingsNode;
            // Each property maps to one setting element found by its name attribute; an existing
            // element is overwritten in place, so names stay unique.
            var fileSetting = userNode.SelectSingleNode(string.Format("setting[@name='{0}']", propertyValue.Name));
            if (fileSetting != null)
            {
                fileSetting.InnerText = (propertyValue.SerializedValue ?? string.Empty).ToString();
                return;
            }

            fileSetting = _rootDocument.CreateElement("setting");
            var nameAttribute = _rootDocument.CreateAttribute("name");
            nameAttribute.Value = propertyValue.Name;
            fileSetting.Attributes.Append(nameAttribute);
            fileSetting.InnerText = (propertyValue.SerializedValue ?? string.Empty).ToString();
            userNode.AppendChild(fileSetting);
        }

        private string GetValue(SettingsProperty property)
        {
            var fileSetting = _localSettingsNode.SelectSingleNode(string.Format("setting[@name='{0}']", property.Name));
            if (fileSetting == null)
            {
                // Missing values fall back to the property's default, and to an empty string when
                // there is no default, so the serialized value is never null.
                if (property.DefaultValue == null)
                {
                    return string.Empty;
                }
                return property.DefaultValue.ToString();
            }
            
            return fileSetting.InnerText;
        }

        private XmlNode GetSettingsNode(string name)
        {
            var node = _rootNode.SelectSingleNode(name);
            if (node == null)
            {
                node = _rootDocument.CreateElement(name);
                _rootNode.AppendChild(node);
            }
            return node;
        }

        private bool IsUserScoped(SettingsProperty property)
        {
            return property.Attributes.ContainsKey(typeof(UserScopedSettingAttribute));
        }
    }
}
