/*
 * Central lookup for everything keyed by CollectionType: the controller class for each asset type,
 * short display labels, localized names, categories and support article addresses. The controller
 * table is built once, on first use, by reflecting over the executing assembly for classes that
 * carry AssetTypeAttribute, and GetCategory reads categories from it. The other lookups are fixed
 * switches or string-key lookups and never touch the table. Unlisted types get a neutral fallback
 * in every method: the enum name, false, an empty string, "NOT FOUND" or the default category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Classes;
using DotNetPLog;

namespace SeltaRio.Utility.Enums
{
    public sealed class CollectionTypeHelper : EnumHelper<CollectionTypeHelper, CollectionType>
    {
        /// <summary>
        /// Lazy defers the assembly scan until Value is first read and then reuses the same
        /// dictionary; its default mode lets only one thread run the scan.
        /// </summary>
        public static readonly Lazy<Dictionary<CollectionType, AssetTypeValues>> AssetTypeControllers = new Lazy<Dictionary<CollectionType, AssetTypeValues>>(() => GetAssetTypeControllers());
        private static Dictionary<CollectionType, AssetTypeValues> GetAssetTypeControllers()
        {

            // Only attributes declared on the type itself count, since inherit is false; GetTypes
            // gives no guaranteed order, which matters for the tie rules below.
            var controllers = Assembly.GetExecutingAssembly().GetTypes().Where(w => w.GetCustomAttribute(typeof(AssetTypeAttribute), false) != null).Select(s => s);

            Dictionary<CollectionType, AssetTypeValues> assetTypeControllers = new Dictionary<CollectionType, AssetTypeValues>();
            foreach (Type controller in controllers)
            {
                AssetTypeAttribute attribute = (AssetTypeAttribute)controller.GetCustomAttribute(typeof(AssetTypeAttribute), false);
                // When two classes claim the same asset type, their MultiControllerToggledOn
                // values decide which one stays.
                if (assetTypeControllers.ContainsKey(attribute.AssetType))
                {
                    AssetTypeAttribute attr = assetTypeControllers[attribute.AssetType].AssetTypeAttribute;

                    // An existing entry marked true always keeps its place, so the first
                    // true-marked class seen wins.
                    if (attr.MultiControllerToggledOn.HasValue)
                    {
                        if (attr.MultiControllerToggledOn.Value)
                        {
                            continue;
                        }
                    }
                    // A newcomer marked false never replaces an existing entry.
                    if (attribute.MultiControllerToggledOn.HasValue)
                    {
                        if (!attribute.MultiControllerToggledOn.Value)
                        {
                            continue;
                        }
                    }
                    // In every other case the later class replaces the earlier one. With existing
                    // null and new true the new class wins, and with both null the new class also
                    // wins.
                    assetTypeControllers[attribute.AssetType] = new AssetTypeValues
                    {
                        AssetTypeType = controller,
                        AssetTypeAttribute = attribute
                    };
                }
                else
                {
                    // This is the first class seen for this asset type.
                    assetTypeControllers.Add(attribute.AssetType, new AssetTypeValues
                    {
                        AssetTypeType = controller,
                        AssetTypeAttribute = attribute
                    });
                }
            }
            return assetTypeControllers;
        }

        private CollectionTypeHelper() : base("Asset Type")
        {
        }

        public string MapEnumToDisplayString(CollectionType value)
        {
            // Five types get short display labels; every other value shows its member name, or its
            // number if the value is undefined.
            switch (value)
            {
                case CollectionType.PureNew:
                    return "Pure";
                case CollectionType.ClariionVNX:
                    return "VNX";
                case CollectionType.IBMStorwize:
                    return "IBM";
                case CollectionType.Compellent:
                    return "SC";
                case CollectionType.Isilon:
                    return "Isilon/PowerScale";
                default:
                    return value.ToString();
            }
        }

        public bool HasLivestreamCapabilities(CollectionType value)
        {
            // Only the two SyvoVel types report livestream support.
            switch (value)
            {
                case CollectionType.SyvoVel:
                case CollectionType.SyvoVelV2:
                    return true;
                default:
                    return false;
            }
        }

        public string GetSupportSiteFormatted(CollectionType value)
        {
            string supportSite = "";

            // Produces an HTML anchor with the same link text for the five data protection types
            // only; every other type gets an empty string, so callers can test for emptiness
            // before embedding it.
            switch (value)
            {
                case CollectionType.TSM:
                    // The href comes from GetSupportSite, which returns the configured
                    // DataProtectionSupportSiteUrl for all five of these types.
                    supportSite = "<a href='" + GetSupportSite(value) + "'>DPS Host Based Collection KB</a>";
                    break;
                case CollectionType.Veeam:
                    supportSite = "<a href='" + GetSupportSite(value) + "'>DPS Host Based Collection KB</a>";
                    break;
                case CollectionType.Netbackup:
                    supportSite = "<a href='" + GetSupportSite(value) + "'>DPS Host Based Collection KB</a>";
                    break;
                case CollectionType.Commvault:
                    supportSite = "<a href='" + GetSupportSite(value) + "'>DPS Host Based Collection KB</a>";
                    break;
                case CollectionType.Cohesity:
                    supportSite = "<a href='" + GetSupportSite(value) + "'>DPS Host Based Collection KB</a>";
                    break;
            }

            return supportSite;
        }

        public string GetSupportSite(CollectionType value)
        {
            // Returns a fixed article address per type, or an empty string for Oracle and for any
            // type without a case, so an empty result means there is no article.
            string supportSite = "";

            switch (value)
            {
                case CollectionType.ClariionVNX:
                    supportSite = "https://www.vendor.example/support/kbdoc/000228865";
                    break;
                case CollectionType.VMAX_3:
                    supportSite = "https://www.vendor.example/support/kbdoc/231207";
                    break;
                case CollectionType.PMAX_4:
                    supportSite = "https://www.vendor.example/support/kbdoc/231202";
                    break;
                // Several pairs of members share one article: VMAX_1_2 with VMAXPowerMax,
                // NetAppNew with NetApp, ThreePar with ThreePAR, PureNew with Pure, and Storwize
                // with IBMStorwize. Any further alias needs its own case label here.
                case CollectionType.VMAX_1_2:
                case CollectionType.VMAXPowerMax:
                    supportSite = "https://www.vendor.example/support/search/en-us#q=vmax&sort=relevancy&f:langFacet=[en]";
                    break;

                case CollectionType.NetAppNew:
                case CollectionType.NetApp:
                    supportSite = "https://www.vendor.example/support/kbdoc/000228827";
                    break;
                case CollectionType.Netbackup:
                    // The data protection types read the address from AppSettings rather than from
                    // a literal.
                    supportSite = AppSettings.DataProtectionSupportSiteUrl;
                    break;
                case CollectionType.Networker:
                    supportSite = "https://www.vendor.example/support/kbdoc/231477";
                    break;
                case CollectionType.TSM:
                    supportSite = AppSettings.DataProtectionSupportSiteUrl;
                    break;
                case CollectionType.Veeam:
                    supportSite = AppSettings.DataProtectionSupportSiteUrl;
                    break;
                case CollectionType.ThreePar:
                case CollectionType.ThreePAR:
                    supportSite = "https://www.vendor.example/support/kbdoc/231450";
                    break;
                case CollectionType.PureNew:
                case CollectionType.Pure:
                    supportSite = "https://www.vendor.example/support/kbdoc/231456";
                    break;
                case CollectionType.Hitachi:
                    supportSite = "https://www.vendor.example/support/kbdoc/000233936";
                    break;
                case CollectionType.Storwize:
                case CollectionType.IBMStorwize:
                    supportSite = "https://www.vendor.example/support/kbdoc/000228825";
                    break;
                case CollectionType.SANHealth:
                    supportSite = "https://www.vendor.example/support/kbdoc/230304";
                    break;
                case CollectionType.WelleVex:
                    supportSite = "https://www.vendor.example/support/kbdoc/228774";
                    break;
                case CollectionType.SqlServer:
                    supportSite = "https://www.vendor.example/support/kbdoc/230706";
                    break;
                case CollectionType.PowerStore:
                    supportSite = "https://www.vendor.example/support/kbdoc/228709";
                    break;
                case CollectionType.PowerProtect:
                    supportSite = "https://www.vendor.example/support/kbdoc/000228729";
                    break;
                case CollectionType.Azure:
                    supportSite = "https://www.vendor.example/support/kbdoc/000228708";
                    break;
                case CollectionType.Oracle:
                    supportSite = "";
                    break;
                case CollectionType.Nutanix:
                    supportSite = "https://www.vendor.example/support/kbdoc/000231184";
                    break;
                case CollectionType.Compellent:
                    supportSite = "https://www.vendor.example/support/kbdoc/000230694";
                    break;
                case CollectionType.SyvoVel:
                case CollectionType.SyvoVelV2:
                    supportSite = "https://www.vendor.example/support/kbdoc/230658";
                    break;
                case CollectionType.GenAI:
                    // GenAI uses the same article as the two SyvoVel types.
                    supportSite = "https://www.vendor.example/support/kbdoc/230658";
                    break;
                case CollectionType.XtremIO:
                    supportSite = "https://www.vendor.example/support/kbdoc/000230702";
                    break;
                case CollectionType.Unity:
                    supportSite = "https://www.vendor.example/support/kbdoc/231445";
                    break;
                case CollectionType.Avamar:
                    supportSite = "https://www.vendor.example/support/kbdoc/000233926";
                    break;
                case CollectionType.Dossier:
                    supportSite = "https://www.vendor.example/support/kbdoc/000228666";
                    break;
                case CollectionType.Commvault:
                    supportSite = AppSettings.DataProtectionSupportSiteUrl;
                    break;
                case CollectionType.Isilon:
                    supportSite = "https://www.vendor.example/support/kbdoc/000228822";
                    break;
                case CollectionType.AWS:
                    supportSite = "https://www.vendor.example/support/kbdoc/231180";
                    break;
                case CollectionType.Networker_3:
                    supportSite = "https://www.vendor.example/support/kbdoc/231477";
                    break;
                case CollectionType.NetBackup_2:
                    supportSite = "https://www.vendor.example/support/kbdoc/en-us/000231207";
                    break;
                case CollectionType.Rubrik:
                    supportSite = " https://www.vendor.example/support/RUBRIK_SUPPORT_KB_PLACEHOLDER_URL";
                    break;
                case CollectionType.Cohesity:
                    supportSite = AppSettings.DataProtectionSupportSiteUrl;
                    break;
                case CollectionType.Discovery:
                    supportSite = "https://www.vendor.example/support/kbdoc/000230684";
                    break;
                case CollectionType.Kubernetes:
                    supportSite = "https://www.vendor.example/support/kbdoc/231189";
                    break;
            }

            return supportSite;
        }

        public string GetName(CollectionType value)
        {
            var name = "NOT FOUND";
            // Builds the key "ScanType_" plus the member name and parses it ignoring case, so
            // Unity resolves through ScanType_Unity whatever the casing of the StringIndex member.
            // With no matching member the result is the literal "NOT FOUND" rather than an empty
            // string.
            if (Enum.TryParse($"ScanType_{value}", true, out Strings.StringIndex stringIndex))
            {
                name = Strings.GetString(stringIndex);
            }

            return name;
        }

        public CollectionCategory GetCategory(CollectionType value)
        {
            // Triggers the assembly scan on first use. Keys are unique, so at most one entry
            // matches, and a type with no attributed controller yields
            // default(CollectionCategory), the enum's zero value.
            return AssetTypeControllers.Value.Where(w => w.Value.AssetTypeAttribute.AssetType == value).Select(s => s.Value.AssetTypeAttribute.CategoryType).FirstOrDefault();
        }
    }
}
