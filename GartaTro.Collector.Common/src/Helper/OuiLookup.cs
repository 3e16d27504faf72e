using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;

namespace GartaTro.Collector.Common.Helper;

/// <summary>
/// Maps the first six hex digits of a hardware address to a vendor name, using a table loaded once
/// from an embedded XML resource.
/// </summary>
public static class OuiLookup
{
    /// <summary>
    /// Built during type initialization, so a malformed resource surfaces as a
    /// TypeInitializationException on first use.
    /// </summary>
    private static readonly IDictionary<string, string> OuiInfoLookup = InitializeLookupInfo();
    public static Task<string> LookupVendorAsync(PhysicalAddress macAddress)
    {
        // Runs the lookup on the thread pool; the first call also pays for loading the table.
        return Task.Run(() => LookupVendor(macAddress));
    }
    
    public static string LookupVendor(PhysicalAddress macAddress)
    {
        // PhysicalAddress.ToString gives uppercase hex with no separators, so the first six
        // characters are the vendor prefix.
        return macAddress == null ? null : LookupVendor(macAddress.ToString());
    }
    
    /// <summary>
    /// Expects the address without separators; "00-1A-2B" style input yields a wrong prefix.
    /// Strings shorter than six characters throw.
    /// </summary>
    public static string LookupVendor(string macAddress)
    {
        if (string.IsNullOrWhiteSpace(macAddress))
        {
            return null;
        }
        // Keys are matched uppercase, so the resource must store uppercase prefixes for a hit.
        var prefix = macAddress.Substring(0, 6).ToUpper();
        OuiInfoLookup.TryGetValue(prefix, out var value);
        return value;
    }
    
    private static IDictionary<string, string> InitializeLookupInfo()
    {
        // A null resolver stops the document from fetching external entities.
        var document = new XmlDocument { XmlResolver = null };
        var xmlContent = string.Empty;
        using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("GartaTro.Collector.Common.Resources.OUI.xml"))
        {
            if (stream != null)
            {
                using (var reader = new StreamReader(stream))
                {
                    xmlContent = reader.ReadToEnd();
                }
            }
        }

        // If the resource is missing, this parses an empty string and throws.
        document.LoadXml(xmlContent);
        var lookupInfo = new Dictionary<string, string>();
        var ouiNodes = document.SelectNodes("/OUIs/OUI");
        if (ouiNodes == null)
        {
            return new Dictionary<string, string>();
        }
        foreach (XmlNode ouiNode in ouiNodes)
        {
            if (ouiNode != null)
            {
                var key = ouiNode.SelectSingleNode("MACAddress")?.InnerText;
                var value = ouiNode.SelectSingleNode("Vendor")?.InnerText;
                if (key != null)
                {
                    // Later duplicates overwrite earlier ones; a missing Vendor node stores null.
                    lookupInfo[key] = value;
                }
            }
        }

        return lookupInfo;
    }
}
