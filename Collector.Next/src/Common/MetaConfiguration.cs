/*
 * Builds a read-only configuration from an XML string and the process command line. The root
 * element named ValdafenMetaTag is converted to JSON, then each known child is copied into a
 * string or boolean property, with a default when absent, while Feature and Setting elements fill
 * a set of enabled feature names and a name/value dictionary. Command-line arguments are parsed
 * into Parameters in the same constructor, so each instance reflects the current process
 * arguments.
 */
using Collector.Common.Extensions.Model;
using Collector.Common.Model;
using Collector.Next.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Xml;
using Collector.Common.Interfaces;

namespace Collector.Next.Common
{
	public class MetaConfiguration : IMetaConfiguration
	{
		public MetaConfiguration(String xmlMeta)
		{
			var xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(xmlMeta);

			// Json.NET maps attributes to properties prefixed with '@' and turns repeated child
			// elements into arrays, while a single child stays an object or a string; the loops
			// below depend on this shape.
			var xmlJson = JsonConvert.SerializeXmlNode(xmlDocument["ValdafenMetaTag"]);
			// The cast needs the root to have child elements or attributes; a root holding only
			// text converts to a string and the cast throws.
			var metaData = (JObject)JObject.Parse(xmlJson)["ValdafenMetaTag"];
			
			ServerCert = metaData.ContainsKey("ServerCert") ? (string)metaData["ServerCert"] : string.Empty;
			ClientCert = metaData.ContainsKey("ClientCert") ? (string)metaData["ClientCert"] : string.Empty;
			ClientKey = metaData.ContainsKey("ClientKey") ? (string)metaData["ClientKey"] : string.Empty;
			UserDisplayFirstName = metaData.ContainsKey("UserDisplayFirstName") ? (string)metaData["UserDisplayFirstName"] : string.Empty;
			UserDisplayLastName = metaData.ContainsKey("UserDisplayLastName") ? (string)metaData["UserDisplayLastName"] : string.Empty;
			UserDisplayCompany = metaData.ContainsKey("UserDisplayCompany") ? (string)metaData["UserDisplayCompany"] : string.Empty;
			ChannelDisplayCompany = metaData.ContainsKey("ChannelDisplayCompany") ? (string)metaData["ChannelDisplayCompany"] : string.Empty;
			WebSeriviceUrl = metaData.ContainsKey("WebSeriviceUrl") ? (string)metaData["WebSeriviceUrl"] : string.Empty;
			AppUrl = metaData.ContainsKey("AppUrl") ? (string)metaData["AppUrl"] : string.Empty;
			CollectorId = metaData.ContainsKey("CollectorId") ? (string)metaData["CollectorId"] : string.Empty;
			Iokit2Key = metaData.ContainsKey("Iokit2Key") ? (string)metaData["Iokit2Key"] : string.Empty;
			ManagedFirstName = metaData.ContainsKey("ManagedFirstName") ? (string)metaData["ManagedFirstName"] : string.Empty;
			ManagedLastName = metaData.ContainsKey("ManagedLastName") ? (string)metaData["ManagedLastName"] : string.Empty;
			ManagedCompany = metaData.ContainsKey("ManagedCompany") ? (string)metaData["ManagedCompany"] : string.Empty;
			ManagedEmail = metaData.ContainsKey("ManagedEmail") ? (string)metaData["ManagedEmail"] : string.Empty;
			Logo = metaData.ContainsKey("Logo") ? (string)metaData["Logo"] : string.Empty;
			UploaderWebSeriviceUrl = metaData.ContainsKey("UploaderWebSeriviceUrl") ? (string)metaData["UploaderWebSeriviceUrl"] : string.Empty;
			// Element text is converted to bool, so 'true' or 'false' in any case works, other
			// text throws, and a missing element means false.
			DemoCollector = metaData.ContainsKey("DemoCollector") && (bool)metaData["DemoCollector"];
			IsOemRestricted = metaData.ContainsKey("IsOemRestricted") && (bool)metaData["IsOemRestricted"];
			IsUnregisteredUser = metaData.ContainsKey("IsUnregisteredUser") && (bool)metaData["IsUnregisteredUser"];

			// A single Feature element is an object after conversion, so it is wrapped in an array here.
			if (metaData.ContainsKey("Feature") && (metaData["Feature"].Type == JTokenType.Array || metaData["Feature"].Type == JTokenType.Object))
			{
				// Every item is cast to JObject, so each Feature element is expected to carry
				// attributes.
				foreach (JObject array in metaData["Feature"].Type == JTokenType.Array ? (JArray)metaData["Feature"] : new JArray(metaData["Feature"]))
				{
					if (array.ContainsKey("@name"))
					{
						if (array.ContainsKey("@enabled"))
						{
							// For example, a Feature with name Export and enabled true adds
							// Export; a feature lacking either attribute, or with enabled false,
							// is skipped, and names differing only in case collapse into one
							// entry.
							if (array["@enabled"].ToObject<Boolean>())
							{
								EnabledFeatures.Add((string)array["@name"]);
							}
						}
					}
				}
			}

			// One Setting element converts to an object and several to an array; any other shape
			// is ignored.
			if (metaData.ContainsKey("Setting"))
			{
				switch (metaData["Setting"].Type)
				{
					case JTokenType.Object:
						{
							var obj = (JObject)metaData["Setting"];
							if (obj.ContainsKey("@name") && obj.ContainsKey("@value"))
							{
								CustomSettings.Add((string)obj["@name"], (string)obj["@value"]);
							}
							break;
						}
					case JTokenType.Array:
						foreach (JObject obj in (JArray)metaData["Setting"])
						{
							if (obj.ContainsKey("@name") && obj.ContainsKey("@value"))
							{
								// Dictionary.Add throws on a repeated setting name, compared
								// without case.
								CustomSettings.Add((string)obj["@name"], (string)obj["@value"]);
							}
						}
						break;
				}
			}



			// Only read when the token is an array, which needs the element to repeat; one plain
			// DefaultAssetTypes element converts to a string and is skipped.
			if (metaData.ContainsKey("DefaultAssetTypes") && metaData["DefaultAssetTypes"].Type == JTokenType.Array)
			{
				foreach (JToken assetType in (JArray)metaData["DefaultAssetTypes"])
				{
					var assetTypeString = (string)assetType;
					DefaultAssetTypes.Add(assetTypeString);
				}
			}


			// The first argument is the program and is stored under StartupAppName; later ones
			// become key/value entries, later duplicates overwriting earlier ones.
			var cmd = Environment.GetCommandLineArgs();
			bool first = true;
			foreach (var c in cmd)
			{
				if (first)
				{
					Parameters["StartupAppName"] = c;
					first = false;
				}
				else
				{
					var equalIndex = c.IndexOf('=');
					if (equalIndex > 0)
					{
						// A leading slash or dash is dropped from the key only, so -mode=fast
						// gives key mode with value fast.
						var start = (c.StartsWith("/") || c.StartsWith("-")) ? 1 : 0;
						var key = c.Substring(start, equalIndex - start);
						Parameters[key] = c.Substring(equalIndex+1);
					}
					else
					{
						// Arguments without '=', or starting with it, are kept whole with an empty
						// value, prefix included; for example /verbose becomes key /verbose.
						Parameters[c] = "";
					}
				}
			}


		}

		public String ServerCert { get; }
		public String ClientCert { get; }
		public String ClientKey { get; }
		public String UserDisplayFirstName { get; }
		public String UserDisplayLastName { get; }
		public String UserDisplayCompany { get; }
		public String ChannelDisplayCompany { get; }
		public String WebSeriviceUrl { get; }
		public String AppUrl { get; }
		public String CollectorId { get; }
		public String Iokit2Key { get; }
		public String ManagedFirstName { get; }
		public String ManagedLastName { get; }
		public String ManagedCompany { get; }
		public String ManagedEmail { get; }
		public Boolean DemoCollector { get; }
		public String Logo { get; }
		public String UploaderWebSeriviceUrl { get; }
		public Boolean IsOemRestricted { get; }
		public Boolean IsUnregisteredUser { get; }


		/// <summary>
		/// These collections compare case-insensitively, so lookups ignore case and the sorted sets
		/// enumerate in case-insensitive ordinal order.
		/// </summary>
		public ISet<String> EnabledFeatures { get; } = new SortedSet<String>(StringComparer.OrdinalIgnoreCase);
		public ISet<string> DefaultAssetTypes { get; } = new SortedSet<String>(StringComparer.OrdinalIgnoreCase);
		public IDictionary<string, string> CustomSettings { get; } = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
		public IDictionary<string, string> Parameters { get; }  = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);


	}
}
