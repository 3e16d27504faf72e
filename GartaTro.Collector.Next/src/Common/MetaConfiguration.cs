using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Common.Helper;
using System.Reflection;
using System.Security;

namespace GartaTro.Collector.Next.Common
{
  public class MetaConfiguration : IMetaConfiguration
  {
    /// <summary>
    /// Keys whose string values ToString masks, matched ignoring case at any depth, including keys
    /// inside CustomSettings.
    /// </summary>
    private static readonly string[] MetaObfuscatedFields =
        new[]
        {
          "ManagedFirstName",
          "ManagedLastName",
          "ManagedCompany",
          "ManagedEmail",
          "ServerCert",
          "ClientCert",
          "Iokit2Key",
          "ClientKey",
          "UserDisplayFirstName",
          "UserDisplayLastName",
          "UserDisplayCompany",
          "ChannelDisplayCompany",
          "TelemetryConnectionString"
        };

    /// <summary>
    /// Full path of the last meta file loaded; it is set only after that file was read and loaded
    /// without throwing.
    /// </summary>
    private string _metafile;

    /// <summary>
    /// Sorted and case-insensitive, so two names that differ only in case are kept once.
    /// </summary>
    public ISet<string> EnabledFeatures { get; set; } = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);

    public ISet<string> DefaultAssetTypes { get; set; } = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);

    public IDictionary<string, string> CustomSettings { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Command-line values keyed by switch name with leading slashes and dashes removed; the
    /// program path is stored under StartupAppName.
    /// </summary>
    public IDictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public MetaConfiguration()
    {
    }

    /// <summary>
    /// Null or empty text leaves only the empty default collections, so even the command line is
    /// not read; other text must be valid XML.
    /// </summary>
    public MetaConfiguration(string xmlMeta)
    {
      if (!string.IsNullOrEmpty(xmlMeta))
      {
        LoadMeta(xmlMeta, true);
      }
    }

    public static explicit operator MetaConfiguration(string xml)
    {
      return new MetaConfiguration(xml);
    }

    /// <summary>
    /// Builds the object through Json.NET's normal property setting, so LoadMeta is not called,
    /// except that a MetaFile value in the JSON goes through its setter and loads that file.
    /// </summary>
    public static explicit operator MetaConfiguration(JToken json)
    {
      return json.ToObject<MetaConfiguration>();
    }

    public static explicit operator MetaConfiguration(JObject json)
    {
      // The cast to JToken sends the call to the JToken operator above instead of back into this
      // one.
      return (MetaConfiguration)(JToken)json;
    }

    #region Private

    private static SecureString FromBase64String(string base64)
    {
      // Decodes Base64 into bytes, reads them as UTF-8, strips trailing NUL characters and appends
      // each character to a new SecureString. Blank input gives null, not an empty SecureString,
      // and invalid Base64 throws FormatException.
      return string.IsNullOrWhiteSpace(base64) ? null : Encoding.UTF8.GetString(Convert.FromBase64String(base64)).TrimEnd('\0').Aggregate(new SecureString(), (s, c) =>
      {
        s.AppendChar(c);
        return s;
      });
    }

    private void LoadMeta(string xmlMeta, bool overwriteValues = true)
    {
      var xmlDoc = new XmlDocument();
      // Malformed text throws XmlException before any property changes.
      xmlDoc.LoadXml(xmlMeta);
      // Json.NET writes XML attributes as '@'-prefixed keys and repeated child elements as arrays,
      // which the '@name' lookups and the Array and Object checks below rely on.
      var json = JsonConvert.SerializeXmlNode(xmlDoc["ValdafenMetaTag"]);
      var configJson = JObject.Parse(json);
      var root = configJson["ValdafenMetaTag"] as JObject;
      // An element that holds only text becomes a JSON string and an empty element becomes null,
      // so in either case root is not an object.
      if (root == null)
        throw new ArgumentException("Not valid Meta configuration (Missing ValdafenMetaTag node)");

      // With overwrite off, a value that is already set survives and only a null is filled from
      // the meta; the fields below repeat this pattern.
      if (overwriteValues || CollectorId == null)
        CollectorId = (string)root["CollectorId"];
      // These three flags are set whatever overwriteValues is. A missing key gives false, and text
      // other than true or false makes the cast throw.
      DemoCollector = root.ContainsKey("DemoCollector") && (bool)root["DemoCollector"];
      IsOemRestricted = root.ContainsKey("IsOemRestricted") && (bool)root["IsOemRestricted"];
      IsUnregisteredUser = root.ContainsKey("IsUnregisteredUser") && (bool)root["IsUnregisteredUser"];
      // Logo changes only when the key is present, so a meta without it keeps the earlier logo
      // even with overwrite on.
      if (root.ContainsKey("Logo"))
      {
        if (overwriteValues || Logo == null)
          Logo = Convert.FromBase64String((string)root["Logo"]);
      }
      // A missing key casts to a null string, which FromBase64String turns into null.
      if (overwriteValues || ServerCert == null)
        ServerCert = FromBase64String((string)root["ServerCert"]);
      if (overwriteValues || ClientCert == null)
        ClientCert = FromBase64String((string)root["ClientCert"]);
      if (overwriteValues || ClientKey == null)
        ClientKey = FromBase64String((string)root["ClientKey"]);
      if (overwriteValues || Iokit2Key == null)
        Iokit2Key = FromBase64String((string)root["Iokit2Key"]);
      if (overwriteValues || UserDisplayFirstName == null)
        UserDisplayFirstName = (string)root["UserDisplayFirstName"];
      if (overwriteValues || UserDisplayLastName == null)
        UserDisplayLastName = (string)root["UserDisplayLastName"];
      if (overwriteValues || UserDisplayCompany == null)
        UserDisplayCompany = (string)root["UserDisplayCompany"];
      if (overwriteValues || ManagedFirstName == null)
        ManagedFirstName = (string)root["ManagedFirstName"];
      if (overwriteValues || ManagedLastName == null)
        ManagedLastName = (string)root["ManagedLastName"];
      if (overwriteValues || ManagedCompany == null)
        ManagedCompany = (string)root["ManagedCompany"];
      if (overwriteValues || ManagedEmail == null)
        ManagedEmail = (string)root["ManagedEmail"];
      if (overwriteValues || ChannelDisplayCompany == null)
        ChannelDisplayCompany = (string)root["ChannelDisplayCompany"];
      // JObject indexing is exact and case-sensitive, so this key must be spelled exactly as in
      // the meta file.
      if (overwriteValues || WebServiceUrl == null)
        WebServiceUrl = (string)root["WebSeriviceUrl"];
      if (overwriteValues || AppUrl == null)
        AppUrl = (string)root["AppUrl"];
      if (overwriteValues || UploaderWebServiceUrl == null)
        UploaderWebServiceUrl = (string)root["UploaderWebSeriviceUrl"];

      // With overwrite off, features from an earlier load stay and new ones are added.
      if (overwriteValues)
        EnabledFeatures.Clear();
      // A single Feature element is an object after conversion, so it is wrapped in an array here.
      if (root.TryGetValue("Feature", out JToken features) && (features.Type == JTokenType.Array || features.Type == JTokenType.Object))
      {
        foreach (var feature in features.Type == JTokenType.Array ? (JArray)features : new JArray(features))
        {
          // A feature counts only when it has a non-blank @name and an @enabled value that
          // converts to true.
          if (feature is JObject featureObj
              && featureObj.TryGetValue("@name", out JToken name) && !string.IsNullOrWhiteSpace((string)name)
              && featureObj.TryGetValue("@enabled", out JToken enabled) && (bool)enabled
              && !string.IsNullOrWhiteSpace((string)name))
          {
            EnabledFeatures.Add((string)name);
          }
        }
      }

      if (overwriteValues)
        CustomSettings.Clear();
      // Unlike the other lookups, this one ignores case when matching the Setting key.
      if (root.TryGetValue("Setting", StringComparison.CurrentCultureIgnoreCase, out JToken customs))
      {
        switch (customs.Type)
        {
          // A single Setting element arrives as an object and several arrive as an array, so both
          // shapes are handled.
          case JTokenType.Object:
            if (customs is JObject custom
                && custom.TryGetValue("@name", out JToken cName)
                && custom.TryGetValue("@value", out JToken cValue))
            {
              SetCustomSetting((string)cName, (string)cValue, overwriteValues);
            }
            break;
          case JTokenType.Array:
            foreach (var json2 in (JArray)customs)
            {
              if (json2 is JObject customObj
                  && customObj.TryGetValue("@name", out JToken name)
                  && customObj.TryGetValue("@value", out JToken value))
              {
                SetCustomSetting((string)name, (string)value, overwriteValues);
              }
            }
            break;
        }
      }

      if (overwriteValues)
        DefaultAssetTypes.Clear();
      if (root.TryGetValue("DefaultAssetTypes", out JToken types) && types.Type == JTokenType.Array)
      {
        var typeArray = (JArray)types;
        foreach (var typeString in typeArray.Select(v => (string)v))
        {
          // Each item is cast to a string; names that differ only in case collapse into one entry
          // in the set.
          DefaultAssetTypes.Add(typeString);
        }
      }

      if (overwriteValues)
        Parameters.Clear();
      // The command line is read on every load, including loads through MetaFile; with overwrite
      // off, keys seen earlier keep their values.
      var args = Environment.GetCommandLineArgs();
      var first = true;
      foreach (var arg in args)
      {
        // The first argument is the program path, so it is not parsed as a switch.
        if (first)
        {
          SetParameter("StartupAppName", arg, overwriteValues);
          first = false;
          continue;
        }
        // Splits at the first '=', so 'a=b=c' gives key 'a' and value 'b=c'. An argument with no
        // '=', or one that starts with '=', becomes a key with an empty value.
        var index = arg.IndexOf('=');
        if (index > 0)
        {
          var key = arg.Substring(0, index);
          var value = arg.Substring(index + 1);
          SetParameter(key, value, overwriteValues);
        }
        else
        {
          SetParameter(arg, string.Empty, overwriteValues);
        }
      }
    }

    private void SetParameter(string key, string value, bool overwriteValues)
    {
      // '--level' and '/level' both become 'level', and a bare '-' becomes an empty key.
      key = key.TrimStart('/', '-');
      if (!overwriteValues && Parameters.ContainsKey(key))
        return;

      Parameters[key] = value;
      // The MinLogLevel switch also sets MinLogLevel, so the command line can override the
      // Logging.MinLogLevel setting.
      if(string.Equals("MinLogLevel", key, StringComparison.InvariantCultureIgnoreCase))
      {
        MinLogLevel = value;
      }
      
    }

    private void SetCustomSetting(string key, string value, bool overwriteValues)
    {
      // A separate if statement, not part of the chain below, so this key also reaches the final
      // branch and is stored in CustomSettings, where ToString masks it by name.
      if(string.Equals("TelemetryConnectionString", key, StringComparison.InvariantCultureIgnoreCase) && (overwriteValues || TelemetryConnectionString == null))
      {
        TelemetryConnectionString = FromBase64String(value);
      }
      if(string.Equals("UploaderApiUrl", key, StringComparison.InvariantCultureIgnoreCase))
      {
        if (overwriteValues || UploaderApiUrl == null)
          UploaderApiUrl = value;
      }
      else if (string.Equals("Logging.MinLogLevel", key, StringComparison.InvariantCultureIgnoreCase))
      {
        if (overwriteValues || MinLogLevel == null)
          MinLogLevel = value;
      }
      else if (overwriteValues || !CustomSettings.ContainsKey(key))
        CustomSettings[key] = value;
    }

    /// <summary>
    /// Uses the entry assembly, or this assembly when there is none. CodeBase is a URI, so it is
    /// unescaped and reduced to a local folder path.
    /// </summary>
    private static string AssemblyDirectory => Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).CodeBase).Path));
    #endregion Private

    #region IMetaConfiguration
    public string CollectorId { get; set; }

    public bool IsOemRestricted { get; set; }

    public bool IsUnregisteredUser { get; set; }

    public bool DemoCollector { get; set; }

    public string ChannelDisplayCompany { get; set; }

    public byte[] Logo { get; set; }

    public string WebServiceUrl { get; set; }

    public string UploaderWebServiceUrl { get; set; }

    public string AppUrl { get; set; }

    public string UploaderApiUrl { get; set; }

    public SecureString ServerCert { get; set; }

    public SecureString ClientCert { get; set; }

    public SecureString ClientKey { get; set; }

    public SecureString Iokit2Key { get; set; }

    public SecureString TelemetryConnectionString { get; set; }

    public string UserDisplayFirstName { get; set; }

    public string UserDisplayLastName { get; set; }

    public string UserDisplayCompany { get; set; }

    public string ManagedFirstName { get; set; }

    public string ManagedLastName { get; set; }

    public string ManagedCompany { get; set; }

    public string ManagedEmail { get; set; }

    #endregion IMetaConfiguration

    #region ISafeLogConfig
  
    public string[] ObfuscateParameters { get; set; }

    public string MinLogLevel { get; set; }

    public string MetaFile
    {
      get =>_metafile;
      set
      {
        // A blank value is ignored and leaves the earlier file and settings untouched.
        if (string.IsNullOrWhiteSpace(value))
        {
          return;
        }
        // Relative names are resolved against the assembly folder, not the working directory.
        var fullName = Path.IsPathRooted(value) ? value : Path.Combine(AssemblyDirectory, value);
        // Loads with overwrite off, so values that are already set are kept; read or parse errors
        // throw before _metafile changes.
        this.LoadMeta(File.ReadAllText(fullName), false);
        _metafile = fullName;
      }
    }
  
    public override string ToString()
    {

      // DefaultValueHandling.Ignore drops properties equal to their type's default, such as null
      // strings and false flags, from the output.
      var o = JToken.FromObject(this, new JsonSerializer
      {
        DefaultValueHandling = DefaultValueHandling.Ignore,
        Converters =
        {
          new SecureStringConverter(),
          new IpAddressConverter(),
          new StringEnumConverter()
        }
      });
      JToken obfuscatedConfig = ObfuscatedConfig(o, MetaObfuscatedFields);
      return obfuscatedConfig.ToString(Newtonsoft.Json.Formatting.Indented);
    }

    private static JToken ObfuscatedConfig(JToken config, IReadOnlyCollection<string> hiddenParams)
    {
      if (hiddenParams == null || hiddenParams.Count == 0)
        return config;
      switch (config.Type)
      {
        case JTokenType.Array:
          // Works on a deep copy, so the token passed in is never changed.
          var cloneConfig = config.DeepClone();
          for (var i = 0; i < config.Count(); ++i)
          {
            // Only container tokens are searched, because a string inside an array has no key to
            // match.
            if (cloneConfig[i] != null && (cloneConfig[i].Type == JTokenType.Array || cloneConfig[i].Type == JTokenType.Object || cloneConfig[i].Type == JTokenType.Property))
            {
              cloneConfig[i] = ObfuscatedConfig(cloneConfig[i], hiddenParams);
            }
          }
          return cloneConfig;
        case JTokenType.Object:
          var clone = (JObject)config.DeepClone();
          foreach (var token in clone)
          {
            if (token.Value == null)
              continue;
            switch (token.Value.Type)
            {
              case JTokenType.Array:
              case JTokenType.Object:
              case JTokenType.Property:
                clone[token.Key] = ObfuscatedConfig(token.Value, hiddenParams);
                continue;
              case JTokenType.String:
                // The key match ignores case, so 'serverCert' is masked too. Only string values
                // are replaced, so a listed name that holds an object is searched inside instead.
                if (hiddenParams.Any(str => string.Equals(str, token.Key, StringComparison.InvariantCultureIgnoreCase)))
                {
                  clone[token.Key] = "***obfuscated***";
                  continue;
                }
                continue;
              default:
                continue;
            }
          }
          return clone;
        case JTokenType.Property:
          // Handles a lone property token the same way as a key inside an object.
          if (config is JProperty property && property.Value.Type == JTokenType.String && hiddenParams.Any(str => string.Compare(str, property.Name, StringComparison.InvariantCultureIgnoreCase) == 0))
            return new JProperty(property.Name, "***obfuscated***");
          return config;
        default:
          return config;
      }
    }
    #endregion ISafeLogConfig
  }
}
