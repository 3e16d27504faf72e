/*
 * Extension helpers that KubernetesTarget calls to turn the API server's list items (the JSON models
 * of GartaTro.AssetType.Ssh.DataModel.Kubernetes) into plain numbers and labels. Quantities follow
 * the Kubernetes suffixes: Ki/Mi/Gi/Ti/Pi are binary, k/M/G/T/P decimal; a bare number is read in the
 * unit the caller names.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaTro.AssetType.Kubernetes.DataModel.Helpers
{
    public static class KubernetesHelpers
    {
        private static readonly Dictionary<string, StorageSizeUnit> Suffixes = new Dictionary<string, StorageSizeUnit>
        {
            { "Ki", StorageSizeUnit.KiB }, { "Mi", StorageSizeUnit.MiB }, { "Gi", StorageSizeUnit.GiB }, { "Ti", StorageSizeUnit.TiB }, { "Pi", StorageSizeUnit.PiB },
            { "k", StorageSizeUnit.KB }, { "K", StorageSizeUnit.KB }, { "M", StorageSizeUnit.MB }, { "G", StorageSizeUnit.GB }, { "T", StorageSizeUnit.TB }, { "P", StorageSizeUnit.PB }
        };

        public static string GetAddress(this List<Address> addresses, string type)
        {
            return addresses?.FirstOrDefault(x => string.Equals(x.Type, type, StringComparison.OrdinalIgnoreCase))?.AddressValue;
        }

        public static bool GetConditionStatus(this List<Condition> conditions, string type)
        {
            bool.TryParse(conditions?.FirstOrDefault(x => string.Equals(x.Type, type, StringComparison.OrdinalIgnoreCase))?.Status, out bool status);
            return status;
        }

        /// <summary>
        /// "250m" is 0.25 CPUs; a plain "2" is 2.
        /// </summary>
        public static double GetCpuCountFromMillicoreValue(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return 0;
            var milli = value.Trim().EndsWith("m");
            double.TryParse(value.Trim().TrimEnd('m'), NumberStyles.Float, CultureInfo.InvariantCulture, out double number);
            return milli ? Math.Round(number / 1000, 2) : number;
        }

        public static double GetNodeItemSizeFromString(this string value, StorageSizeUnit inputUnit = StorageSizeUnit.B, StorageSizeUnit outputUnit = StorageSizeUnit.B)
        {
            return GetSizeValueFromString(value, inputUnit, outputUnit);
        }

        /// <summary>
        /// "10Gi" with output B is 10737418240; null or unreadable text gives 0.
        /// </summary>
        public static double GetSizeValueFromString(this string value, StorageSizeUnit inputUnit = StorageSizeUnit.B, StorageSizeUnit outputUnit = StorageSizeUnit.B)
        {
            var match = Regex.Match(value ?? string.Empty, @"^\s*([0-9.]+)\s*([A-Za-z]*)\s*$");
            if (!match.Success || !double.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                return 0;
            }
            var unit = Suffixes.TryGetValue(match.Groups[2].Value, out var suffixUnit) ? suffixUnit : inputUnit;
            return number.ConvertStorageSizeUnit(unit, outputUnit, 2);
        }

        public static int GetIntFromString(this string value)
        {
            int.TryParse(value, out int val);
            return val;
        }

        public static string GetNodeRole(this Labels labels)
        {
            return labels?.NodeRoleKubernetesIoControlPlane != null ? "Master Node" : "Worker Node";
        }

        public static ulong GetAllImageSizeBytes(this List<Image> images)
        {
            return (ulong)(images?.Where(i => i != null).Sum(i => i.SizeBytes) ?? 0);
        }
    }
}
