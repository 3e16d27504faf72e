/*
 * Loads the systems and session settings saved in GartaTro_Configuration.xml next to the
 * executable and hands the systems one at a time to the shared TargetManager. Each
 * DoNextConnection call moves to the next parsed target and adds it either as the local system or
 * as a remote address with its protocol, checking a vCenter server's certificate first. After the
 * last target, it re-enables cluster node auto-connect and either completes inventory discovery or
 * starts capture. GetConnectionCredentials answers for the current target. The nested provider
 * parses the XML into the document, target and node classes below, keeping target values in
 * SecureString.
 */
using SeltaRio.Utility.Enums;
using DotNetPLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using GartaTro.Collector.Common.Http;
using SeltaRio.Models.DataModels;
using GartaTro.Collector.Telemetry;
using System.Data;
using SeltaRio.Helper;
using System.Windows.Controls;
using System.Threading;

namespace SeltaRio.Utility.Settings
{
    public class PreConfigConnection
    {
        private PreviousConfigurationProvider _provider;
        private XmlPreConfigDocument _doc;
        private TargetManager _targetManager;
        /// <summary>
        /// The target being connected. It is null before the first DoNextConnection and after the
        /// last target, and that null is what sends StartConnection to HandleNullTarget.
        /// </summary>
        private XmlPreConfigTarget _currentTarget;
        /// <summary>
        /// A lazy iterator over the parsed targets; only DoNextConnection advances it, and
        /// GetCustomProperties reads its current item.
        /// </summary>
        private IEnumerator<XmlPreConfigTarget> _enumerator;
        private bool _isFeatureOptionsStepReplacementEnabled;
        private bool _isGuestVMPerfEnabled;
        /// <summary>
        /// Result of the last vCenter certificate check, passed to CredentialsHelper. It is not
        /// reset for other protocols, so it keeps the last checked value.
        /// </summary>
        private bool showSslWarning = false;
        private readonly GartaTro.Collector.Common.Interfaces.ISslVerificationService _sslVerificationService;
        private const string _sslVerificationUrl = "https://{0}/sdk/vimService?wsdl";

        public PreConfigConnection()
        {
            // Guest VM performance is on only when its toggle is on and the run is not in
            // inventory mode. The flag also decides which XML nodes are parsed, so it must be set
            // before the provider is built.
            _isGuestVMPerfEnabled = AppRunner.IsFeatureToggleEnabled("10-19_LO-9732_GUESTVMPERF_COLLECTOR") &&
                                    !(AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode );
            _provider = new PreviousConfigurationProvider(_isGuestVMPerfEnabled);
            // The file is read and parsed here; XDocument.Load throws if the file is missing or
            // malformed, so construction fails.
            _doc = _provider.GetDoc();
            _targetManager = TargetManager.Instance;
            // Cluster node auto-connect stays off while the saved targets are added, and
            // HandleNullTarget turns it back on.
            _targetManager.SetAutoConnectWindowsClusterNodes(false);
            // NextConnection is an iterator, so no target is read until the first MoveNext.
            _enumerator = NextConnection().GetEnumerator();
            _isFeatureOptionsStepReplacementEnabled = AppRunner.IsFeatureToggleEnabled("09-19_LO7614_SAVEDOPTIONS_COLLECTOR");
            _sslVerificationService = new SslVerificationService(false);
        }

        public void RetryConnection()
        {
            // Repeats the current target without advancing. Before the first DoNextConnection, it
            // goes straight to the end-of-list handling.
            StartConnection();
        }

        public void DoNextConnection()
        {
            // When MoveNext returns false, the target becomes null and the end-of-list path runs.
            // Later calls stay at the end and run that path again.
            var result = _enumerator.MoveNext();
            _currentTarget = result ? _enumerator.Current : null;
            // The returned task is not awaited, so this method returns as soon as StartConnection
            // reaches an await that has not completed, such as the vCenter certificate check.
            StartConnection();
        }

        private async Task StartConnection()
        {
            if (_currentTarget == null)
            {
                HandleNullTarget();
                return;
            }

            await HandleTargetByTypeAsync();
        }

        public CredentialsResponseModel GetConnectionCredentials()
        {
            CredentialsResponseModel response;

            IntPtr unmanagedString = IntPtr.Zero;

            string newUsername = "";

            try
            {
                // The template gives every target a Username node, so FirstOrDefault finds it; its
                // Value is null when the Username element was missing from the file, and the name
                // then stays empty. The SecureString is copied out through an unmanaged buffer,
                // which the finally block zeroes and frees.
                var username = _currentTarget.Nodes.Where(w => w.Name == TargetInfoNodes.Username.ToString()).FirstOrDefault().Value;
                if (username != null)
                {
                    unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(username);
                    newUsername= Marshal.PtrToStringUni(unmanagedString);
                }
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }

            // Value is null when the Password element was missing from the file, or when the
            // target is local, since local targets keep no node values.
            var password = _currentTarget.Nodes.Where(w => w.Name == TargetInfoNodes.Password.ToString()).FirstOrDefault().Value;
            response = new CredentialsResponseModel();


            if (password == null)
            {
                // Windows and vCenter targets ask for Windows credentials, and every other
                // protocol asks for Linux credentials. The last vCenter certificate result is
                // passed on as showSslWarning.
                var networkType =
                    _currentTarget.Protocol == TargetProtocol.PROTOCOL_WINDOWS ||
                    _currentTarget.Protocol == TargetProtocol.PROTOCOL_VCENTER
                        ? CredentialTypes.WindowsModal
                        : CredentialTypes.LinuxModal;
                CredentialsHelper.Instance.SetCurrentConnection(networkType, overrideCanUsePrevious: false);
                response =
                    CredentialsHelper.Instance.GetCredentials(
                        targetDisplayName: GetTargetAddressAsync(),
                        cachedUsername: newUsername,
                        passwordIsCached: false,
                        showSslWarning: showSslWarning);
            }
            else
            {
                response.UserName = newUsername;
                response.Password = password;
            }

            return response;
        }

        private IEnumerable<XmlPreConfigTarget> NextConnection()
        {
            // Targets are yielded in the order they appear in the file.
            foreach (var target in _doc.Targets)
                yield return target;
        }

        /// <summary>
        /// InventoryMode unless a session setting in the file chose another output.
        /// </summary>
        public CollectorRunOutputOptions GetOutput { get { return _doc.Output; } }

        /// <summary>
        /// TimeSpan.Zero unless the file set a smoke test, hours or days.
        /// </summary>
        public TimeSpan Duration { get { return _doc.Duration; } }

        /// <summary>
        /// Performs SSL verification on the specified server
        /// </summary>
        /// <param name="serverAddress">Server address to verify</param>
        /// <returns>true if SSL certificate is invalid, otherwise false</returns>
        private async Task<bool> PerformSslVerificationAsync(string serverAddress)
        {
            try
            {
                var uri = new Uri(string.Format(_sslVerificationUrl, serverAddress));
                var verificationResult = await _sslVerificationService.Verify(uri, CancellationToken.None);
                var state = verificationResult.GetSslVerificationState();

                // Connection failures are logged and treated like a valid certificate, so no
                // warning follows; only the Invalid state returns true.
                if (state == SslVerificationState.Error)
                {
                    AppRunner.Trace.Error($"Failed to connect to the EvteTo vSphere SDK at '{serverAddress}'.");
                    return false;
                }

                return state == SslVerificationState.Invalid;
            }
            catch (Exception ex)
            {
                // Any exception, including one from building the URI out of a bad address, is
                // logged and also returns false.
                AppRunner.Trace.Error($"SSL verification error for server {serverAddress}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Handles null target scenarios
        /// </summary>
        private void HandleNullTarget()
        {
            // Turns back on the cluster auto-connect that the constructor disabled.
            _targetManager.SetAutoConnectWindowsClusterNodes(setToTrue: true);

            // This branch follows the application's current output option, while the capture below
            // uses the output parsed from the file.
            if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode)
            {
                _targetManager.ServerDiscoveryCallback.InventoryModeDiscoveryComplete();
            }
            else
            {
                // The duration is copied to the settings in both cases. Capture starts here only
                // when the saved options step toggle is off, and it uploads immediately only for
                // UploadNow output.
                AppRunner.Settings.Duration = Duration;
                if (!_isFeatureOptionsStepReplacementEnabled)
                {
                    _targetManager.StartCapture(GetOutput == CollectorRunOutputOptions.UploadNow, true, Duration);
                }
            }
        }

        /// <summary>
        /// Handles target based on connection type
        /// </summary>
        private async Task HandleTargetByTypeAsync()
        {
            // Any connection type other than LOCAL and REMOTE, such as UNKNOWN, adds nothing.
            ConnectionType connectionType = _currentTarget.ConnectionType;
            if (connectionType == ConnectionType.LOCAL)
            {
                _targetManager.AddLocalSystemAsTarget();
                return;
            }

            if (connectionType == ConnectionType.REMOTE)
            {
                await HandleRemoteTargetAsync();
            }
        }

        /// <summary>
        /// Handles remote target connection
        /// </summary>
        private async Task HandleRemoteTargetAsync()
        {
            var customProperties = GetCustomProperties();

            var address = GetTargetAddressAsync();
            var protocol = _currentTarget.Protocol;

            if (protocol == TargetProtocol.PROTOCOL_VCENTER)
            {
                // The certificate is checked before the target is added, and the result is kept in
                // showSslWarning for GetConnectionCredentials.
                showSslWarning = await PerformSslVerificationAsync(address);
            }
            
            // An empty address is passed through when the Address element was missing.
            _targetManager.AddRemoteTarget(address, protocol, RemoteTargetOptions.REMOTE_OPTION_NONE, customProperties);
        }

        /// <summary>
        /// Gets custom properties for target based on Data Collection Mode (Performance Data Collection/Inventory Mode)
        /// </summary>
        /// <returns>Dictionary of custom properties</returns>
        private Dictionary<string, string> GetCustomProperties()
        {
            // Without guest VM performance, remote targets get no custom properties.
            if (!_isGuestVMPerfEnabled)
            {
                return new Dictionary<string, string>();
            }

            bool isInventoryMode = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode;
            // _enumerator.Current is the same object as _currentTarget here. IsGuestVMPerfRun is
            // the raw GetVMPerformance text, or null if that element is absent, and the inventory
            // flag is True or False from bool.ToString.
            return new Dictionary<string, string>
            {
                { SeltaRio.Enums.TargetCustomProperties.GuestVMPerfProperty, _enumerator.Current.IsGuestVMPerfRun },
                { SeltaRio.Enums.TargetCustomProperties.InventoryModeProperty, isInventoryMode.ToString() }
            };
        }

        /// <summary>
        /// Gets the target address
        /// </summary>
        /// <returns>Target address string</returns>
        private string GetTargetAddressAsync()
        {
            // Runs synchronously. It returns an empty string when the target has no Address value,
            // and zeroes and frees the unmanaged copy on every path.
            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                var addressNode = _currentTarget.Nodes.FirstOrDefault(w => w.Name == TargetInfoNodes.Address.ToString());
                if (addressNode?.Value == null)
                {
                    return string.Empty;
                }

                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(addressNode.Value);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        private class PreviousConfigurationProvider
        {
            private readonly string _xmlPath;
            private const string _fileName = "GartaTro_Configuration.xml";
            private XmlNode _targetNode;
            private XmlNode _sessionNode;

            /// <summary>
            /// Must be set before BuildNodes runs, because it decides whether the target template
            /// includes GetVMPerformance.
            /// </summary>
            public bool _isGuestVMPerfEnabled { get; set; }

            public PreviousConfigurationProvider(string path)
            {
                // This constructor never sets the guest VM performance flag, so the
                // GetVMPerformance node is not parsed.
                _xmlPath = path;
                BuildNodes();
            }

            public PreviousConfigurationProvider(bool isGuestVMEnabled)
            {
                // The file is looked for in the executable's folder, not the working directory.
                _xmlPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), _fileName);
                _isGuestVMPerfEnabled = isGuestVMEnabled;
                BuildNodes();
            }

            public XmlPreConfigDocument GetDoc()
            {
                // The file is read again on every call; targets are built first, and session
                // settings are built independently of them.
                var xmlDocument = XDocument.Load(_xmlPath);
                var targets = BuildTargets(xmlDocument);
                var doc = new XmlPreConfigDocument();
                doc.Targets = targets;
                BuildSessionSettings(xmlDocument, ref doc);
                return doc;
            }

            #region Private Methods

            private void BuildNodes()
            {
                // The templates are built once here and copied for each Target element in
                // BuildTargets.
                BuildTargetNodes();
                BuildSessionNodes();
            }

            private void BuildTargetNodes()
            {
                _targetNode = new XmlNode();
                _targetNode.Name = SectionNodes.Target.ToString();
                _targetNode.Attributes = new List<XmlAttribute>();
                // Type is the only attribute read from a Target element, and its XML name is the
                // enum name Type.
                _targetNode.Attributes.Add(new XmlAttribute { Type = XmlAttributeType.Type });
                _targetNode.Nodes = new List<XmlNode>();
                _targetNode.Nodes.Add(new XmlNode { Name = TargetInfoNodes.Address.ToString() });
                _targetNode.Nodes.Add(new XmlNode { Name = TargetInfoNodes.Username.ToString() });
                _targetNode.Nodes.Add(new XmlNode { Name = TargetInfoNodes.Password.ToString() });

                if (_isGuestVMPerfEnabled)
                {
                    // This node exists only when guest VM performance is on; otherwise the element
                    // is ignored.
                    _targetNode.Nodes.Add(new XmlNode { Name = TargetInfoNodes.GetVMPerformance.ToString() });
                }
            }

            private void BuildSessionNodes()
            {
                _sessionNode = new XmlNode();
                _sessionNode.Name = SectionNodes.Session.ToString();
                _sessionNode.Nodes = new List<XmlNode>();
                _sessionNode.Nodes.Add(new XmlNode { Name = PreConfigSettingNodes.IsSmokeTest.ToString() });
                _sessionNode.Nodes.Add(new XmlNode { Name = PreConfigSettingNodes.DurationHours.ToString() });
                _sessionNode.Nodes.Add(new XmlNode { Name = PreConfigSettingNodes.DurationDays.ToString() });
                _sessionNode.Nodes.Add(new XmlNode { Name = PreConfigSettingNodes.WebService.ToString() });
                _sessionNode.Nodes.Add(new XmlNode { Name = PreConfigSettingNodes.IsInventoryOnly.ToString() });
            }

            private List<XmlPreConfigTarget> BuildTargets(XDocument xmlDocument)
            {
                // Matches Target elements anywhere in the document by local name, ignoring
                // namespaces. Each match yields a target even if its Type is missing or invalid.
                var descendants = xmlDocument.Descendants().Where(w => w.Name.LocalName == _targetNode.Name);
                var xmlTargetList = new List<XmlPreConfigTarget>();
                foreach (var d in descendants)
                {
                    var xmlTarget = new XmlPreConfigTarget();
                    // Copy creates new child node objects, so the values set below belong to this
                    // target alone and the template stays empty.
                    xmlTarget.Copy(_targetNode);
                    foreach (var attribute in xmlTarget.Attributes)
                    {
                        // The attribute name is matched case-sensitively, while its value is
                        // parsed ignoring case; for example, Type="vcenter" gives a remote target
                        // with the vCenter protocol.
                        var attr = d.Attribute(attribute.Type.ToString());
                        //One attribute allowed now (Type).
                        if (attr != null && attribute.Type == XmlAttributeType.Type)
                        {
                            XmlTargetType type;
                            // An unrecognised value leaves the attribute value, connection type
                            // and protocol at their defaults.
                            if (XmlTargetTypeHelper.TryParse(attr.Value, out type))
                            {
                                attribute.Value = attr.Value;
                                //Determine connection type.
                                xmlTarget.ConnectionType = XmlTargetTypeHelper.GetConnectionType(type);
                                //Determine protocol type.
                                xmlTarget.Protocol = XmlTargetTypeHelper.GetProtocol(type);
                            }
                        }
                    }

                    //If target is local, do not process nodes, it only has a type attribute.
                    if (xmlTarget.ConnectionType != ConnectionType.LOCAL && xmlTarget.ConnectionType != default(ConnectionType))
                    {
                        // Child values are read only for targets whose type parsed to a non-local
                        // connection; local and unparsed targets keep null values.
                        foreach (var node in xmlTarget.Nodes)
                        {
                            // Searches all descendants, not just direct children, and uses only
                            // the first match for each name.
                            var nodeList = d.Descendants().Where(w => w.Name.LocalName == node.Name);
                            if (nodeList != null)
                            {
                                var element = nodeList.FirstOrDefault();
                                if (element != null)
                                {
                                    // Every element found becomes a SecureString, even an empty
                                    // one. A present but empty Password is therefore not null and
                                    // is returned as an empty password.
                                    SecureString password = new SecureString();
                                    string value = element.Value;

                                    // load plain text into SecureString
                                    foreach (char c in value)
                                        password.AppendChar(c);

                                    node.Value = password;

                                    if (_isGuestVMPerfEnabled)
                                    {
                                        if (node.Name == TargetInfoNodes.GetVMPerformance.ToString())
                                        {
                                            // The plain text is also kept, because
                                            // GetCustomProperties sends it as a string property.
                                            xmlTarget.IsGuestVMPerfRun = element.Value;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    xmlTargetList.Add(xmlTarget);
                }

                return xmlTargetList;
            }

            private void BuildSessionSettings(XDocument xmlDocument, ref XmlPreConfigDocument doc)
            {
                // All Session elements are searched together, so a setting found in any of them
                // counts.
                var descendants = xmlDocument.Descendants().Where(w => w.Name.LocalName == _sessionNode.Name);
                // Settings are applied in template order: IsSmokeTest, DurationHours,
                // DurationDays, WebService, IsInventoryOnly. Later settings overwrite the Output
                // and Duration set by earlier ones. For example, DurationHours 12 together with
                // WebService gives a 12-hour duration with CreatePackage output, and a present
                // IsInventoryOnly always ends in InventoryMode.
                foreach (var node in _sessionNode.Nodes)
                {
                    var nodeList = descendants.Descendants().Where(w => w.Name.LocalName == node.Name);
                    if (nodeList != null)
                    {
                        var element = nodeList.FirstOrDefault();
                        if (element == null)
                            continue;

                        var preConfigNode = PreConfigSettingNodesHelper.Parse(node.Name);
                        switch (preConfigNode)
                        {
                            // For WebService, IsSmokeTest and IsInventoryOnly, presence alone
                            // decides. Their element text is not read, so even the text false
                            // turns them on.
                            case PreConfigSettingNodes.WebService:
                                doc.Output = CollectorRunOutputOptions.CreatePackage;
                                break;
                            case PreConfigSettingNodes.IsSmokeTest:
                                // A smoke test lasts ten minutes and uploads immediately, unless a
                                // later hours or days setting replaces the duration.
                                doc.Duration = TimeSpan.FromMinutes(10);
                                doc.Output = CollectorRunOutputOptions.UploadNow;
                                break;
                            case PreConfigSettingNodes.DurationHours:
                                doc.Duration = TimeSpan.FromHours(Convert.ToDouble(element.Value, CultureInfo.InvariantCulture));
                                doc.Output = CollectorRunOutputOptions.UploadNow;
                                break;
                            case PreConfigSettingNodes.DurationDays:
                                // Days are applied after hours, so when both are present the days
                                // value wins.
                                doc.Duration = TimeSpan.FromDays(Convert.ToDouble(element.Value, CultureInfo.InvariantCulture));
                                doc.Output = CollectorRunOutputOptions.UploadNow;
                                break;
                            case PreConfigSettingNodes.IsInventoryOnly:
                                doc.Output = CollectorRunOutputOptions.InventoryMode;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            #endregion Private Methods
        }
    }

    public class XmlPreConfigDocument
    {
        public List<XmlPreConfigTarget> Targets { get; set; }
        public TimeSpan Duration { get; set; }
        public CollectorRunOutputOptions Output { get; set; }

        public XmlPreConfigDocument()
        {
            // With no output setting in the file, the run defaults to inventory mode.
            Output = CollectorRunOutputOptions.InventoryMode;
        }
    }

    public class XmlNode
    {
        public string Name { get; set; }
        public List<XmlAttribute> Attributes { get; set; }
        public List<XmlNode> Nodes { get; set; }
        public SecureString Value { get; set; }

        /// <summary>
        /// Copies the attributes as new objects. Each direct child also becomes a new object, but
        /// it still shares its own child list, attributes and Value with the source. The Value of
        /// this node itself is not copied.
        /// </summary>
        public void Copy(XmlNode node)
        {
            Name = node.Name;
            Attributes = node.Attributes.Select(s => new XmlAttribute { Type = s.Type, Value = s.Value }).ToList();
            Nodes = node.Nodes.Select(s => new XmlNode { Name = s.Name, Nodes = s.Nodes, Attributes = s.Attributes, Value = s.Value }).ToList();
        }
    }

    public class XmlAttribute
    {
        public XmlAttributeType Type { get; set; }
        public string Value { get; set; }
    }

    public class XmlPreConfigTarget : XmlNode
    {
        public ConnectionType ConnectionType { get; set; }
        public TargetProtocol Protocol { get; set; }

        public string IsGuestVMPerfRun { get; set; }

    }

    public static class XmlAttributeTypeHelper
    {
        /// <summary>
        /// Enum.TryParse is case-sensitive here and its success flag is ignored. The method returns
        /// true only when output, whether parsed or left at its default, equals Type.
        /// </summary>
        public static bool TryParse(string value, out XmlAttributeType output)
        {
            Enum.TryParse<XmlAttributeType>(value, out output);
            return Validate(output);
        }

        private static bool Validate(XmlAttributeType value)
        {
            if (value == XmlAttributeType.Type)
            {
                return true;
            }

            return false;
        }
    }

    public static class XmlTargetTypeHelper
    {
        /// <summary>
        /// Linux and Ssh map to SSH, Vcenter to vCenter, and Local and Windows to Windows. Any
        /// value outside the five known types also falls back to Windows.
        /// </summary>
        public static TargetProtocol GetProtocol(XmlTargetType value)
        {
            if (Validate(value))
            {
                switch (value)
                {
                    case XmlTargetType.Linux:
                    case XmlTargetType.Ssh:
                        return TargetProtocol.PROTOCOL_SSH;
                    case XmlTargetType.Vcenter:
                        return TargetProtocol.PROTOCOL_VCENTER;
                    case XmlTargetType.Local:
                    case XmlTargetType.Windows:
                        return TargetProtocol.PROTOCOL_WINDOWS;
                    default:
                        break;
                }
            }

            return TargetProtocol.PROTOCOL_WINDOWS;
        }

        /// <summary>
        /// Every known type except Local is remote; values outside the five known types give
        /// UNKNOWN.
        /// </summary>
        public static ConnectionType GetConnectionType(XmlTargetType value)
        {
            if (Validate(value))
            {
                switch (value)
                {
                    case XmlTargetType.Linux:
                    case XmlTargetType.Vcenter:
                    case XmlTargetType.Ssh:
                    case XmlTargetType.Windows:
                        return ConnectionType.REMOTE;
                    case XmlTargetType.Local:
                        return ConnectionType.LOCAL;
                    default:
                        break;
                }
            }

            return ConnectionType.UNKNOWN;
        }

        public static bool TryParse(string value, out XmlTargetType output)
        {
            // Parsing ignores case, and its own success flag is ignored because Validate gives the
            // answer. A numeric string equal to a known member's value also passes.
            Enum.TryParse<XmlTargetType>(value, ignoreCase: true, result: out output);
            return Validate(output);
        }

        private static bool Validate(XmlTargetType value)
        {
            switch (value)
            {
                case XmlTargetType.Linux:
                case XmlTargetType.Local:
                case XmlTargetType.Ssh:
                case XmlTargetType.Vcenter:
                case XmlTargetType.Windows:
                    return true;
                default:
                    return false;
            }
        }
    }

    public static class PreConfigSettingNodesHelper
    {
        public static PreConfigSettingNodes Parse(string value)
        {
            // Parsing ignores case and throws ArgumentException for a name that is not a member.
            // Here it only receives names from the session template.
            return (PreConfigSettingNodes)Enum.Parse(typeof(PreConfigSettingNodes), value, true);
        }
    }
}
