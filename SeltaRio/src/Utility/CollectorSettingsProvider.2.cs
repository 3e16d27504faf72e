/*
 * Persists .NET application settings as XML in user.config, loading the file lazily on first use
 * and caching the XmlDocument for the provider's lifetime. Reads and writes go through the
 * GartaTroUserSettings node. The property getters create that node and LocalApplicationSettings
 * whenever they are missing, so these nodes exist in memory before anything is saved. Each setting
 * is a setting element keyed by a name attribute, with the serialized value as its text.
 * GetPropertyValues reads every requested property, while SetPropertyValues writes only
 * user-scoped ones and then saves the whole document.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using SeltaRio.Utility.Classes;
using GartaTro.Collector.Common;

namespace SeltaRio.Utility
{
    /// <summary>
    /// Settings provider that stores user-scoped settings in user.config under the app folder, at
    /// GartaTroCollectionSettings/LocalApplicationSettings/GartaTroUserSettings.
    /// </summary>
    public sealed class CollectorSettingsProvider : SettingsProvider
    {
        private const string _rootNodeName = "GartaTroCollectionSettings";
        private const string _localSettingsNodeName = "LocalApplicationSettings";
        private const string _className = "CollectorSettingsProvider";

        /// <summary>
        /// Recomputed on every access, so it follows any later change to APP_FOLDER_LOCATION.
        /// </summary>
        private string _filePath
        {
            get
            {
                return Path.Combine(AppSettings.InfoSettings.APP_FOLDER_LOCATION, "user.config");
            }
        }

        /// <summary>
        /// Any node created here only changes the in-memory document; it reaches disk at the next
        /// SetPropertyValues or Reset.
        /// </summary>
        private XmlNode _localSettingsNode
        {
            get
            {
                XmlNode localSettingsNode = GetSettingsNode(_localSettingsNodeName);
                XmlNode userSettings = localSettingsNode.SelectSingleNode(UserSettingsNodeName);

                if (userSettings == null)
                {
                    userSettings = _rootDocument.CreateElement(UserSettingsNodeName);
                    localSettingsNode.AppendChild(userSettings);
                }

                return userSettings;
            }
        }

        private XmlNode _rootNode
        {
            get { return _rootDocument.SelectSingleNode(_rootNodeName); }
        }

        private XmlDocument _xmlDocument;

        private XmlDocument _rootDocument
        {
            get
            {
                if (_xmlDocument == null)
                {
                    try
                    {
                        // If Load throws, for example on a missing or unreadable file, the error
                        // is only traced and the empty document created above is kept; the root
                        // check below then replaces it with a blank one.
                        _xmlDocument = new XmlDocument();
                        _xmlDocument.Load(_filePath);
                    }
                    catch (Exception ex)
                    {
                        AppRunner.Trace.Error(ex.Message);
                    }

                    // A file that loads but lacks the GartaTroCollectionSettings root is
                    // discarded, so the next save overwrites its content.
                    if (_xmlDocument.SelectSingleNode(_rootNodeName) == null)
                    {
                        _xmlDocument = GetBlankXmlDocument();
                    }
                }

                return _xmlDocument;
            }
        }

        private string UserSettingsNodeName
        {
            get
            {
                return "GartaTroUserSettings"; ;
            }
        }

        /// <summary>
        /// The setter ignores its value; the name always comes from the running executable, so
        /// app.exe gives "app".
        /// </summary>
        public override string ApplicationName
        {
            get { return Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath); }
            set { /* do nothing */ }
        }

        public override string Name
        {
            get { return _className; }
        }

        /// <summary>
        /// The name passed in is ignored and Name is passed instead, so the provider is always
        /// initialized as CollectorSettingsProvider.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(Name, config);
        }

        public override void SetPropertyValues(SettingsContext context,
                                               SettingsPropertyValueCollection collection)
        {
            foreach (SettingsPropertyValue propertyValue in collection)
            {
                if (IsUserScoped(propertyValue.Property))
                {
                    SetValue(propertyValue);
                }
            }

            // The whole document is saved once, after all values are applied. A save failure is
            // only traced, and the new values then exist only in memory.
            try
            {
                _rootDocument.Save(_filePath);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error(ex.Message);
            }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context,
                                                                          SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection _values = new SettingsPropertyValueCollection();

            // Application-scoped properties are read here too, from the same node, though
            // SetPropertyValues never writes them.
            foreach (SettingsProperty property in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                value.SerializedValue = GetValue(property);

                _values.Add(value);
            }

            return _values;
        }

        public XmlDocument GetBlankXmlDocument()
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", string.Empty));
            document.AppendChild(document.CreateElement(_rootNodeName));

            return document;
        }

        /// <summary>
        /// Reading _localSettingsNode loads the document first, so _xmlDocument is set before Save
        /// is called. RemoveAll drops every stored setting, so later reads return defaults. Unlike
        /// SetPropertyValues, a save error here is not caught.
        /// </summary>
        public void Reset(SettingsContext context)
        {
            _localSettingsNode.RemoveAll();
            _xmlDocument.Save(_filePath);
        }

        private void SetValue(SettingsPropertyValue propertyValue)
        {
            XmlNode settingNode = _localSettingsNode;
            // Updating an existing element in place keeps one element per name.
            XmlNode settingElement = settingNode.SelectSingleNode(string.Format("setting[@name='{0}']", propertyValue.Name));
            if (settingElement != null)
            {
                // A null serialized value is stored as empty text.
                settingElement.InnerText = (propertyValue.SerializedValue ?? string.Empty).ToString();
                return;
            }

            settingElement = _rootDocument.CreateElement("setting");
            XmlAttribute nameAttribute = _rootDocument.CreateAttribute("name");
            nameAttribute.Value = propertyValue.Name;
            settingElement.Attributes.Append(nameAttribute);
            settingElement.InnerText = (propertyValue.SerializedValue ?? string.Empty).ToString();

            settingNode.AppendChild(settingElement);
        }
        private string GetValue(SettingsProperty property)
        {
            XmlNode settingNode = _localSettingsNode;
            XmlNode settingElement = settingNode.SelectSingleNode(string.Format("setting[@name='{0}']", property.Name));

            // Only a missing element falls back to the default; an element with empty text returns
            // an empty string, not the default.
            if (settingElement == null)
            {
                return property.DefaultValue == null ? string.Empty : property.DefaultValue.ToString();
            }

            return settingElement.InnerText;
        }

        /// <summary>
        /// Creates the named child of the root on first use, so a blank document gains its
        /// sub-nodes lazily.
        /// </summary>
        private XmlNode GetSettingsNode(string name)
        {
            XmlNode settingsNode = _rootNode.SelectSingleNode(name);
            if (settingsNode == null)
            {
                settingsNode = _rootDocument.CreateElement(name);
                _rootNode.AppendChild(settingsNode);
            }

            return settingsNode;
        }

        private bool IsUserScoped(SettingsProperty property)
        {
            return property.Attributes.ContainsKey(typeof(UserScopedSettingAttribute));
        }
    }
}
