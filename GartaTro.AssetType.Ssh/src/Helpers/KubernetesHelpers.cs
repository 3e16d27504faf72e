/*
 * Static parsing helpers that turn raw cluster text and deserialized node, pod, node-stats and
 * persistent-volume models into plain numbers and labels. The string parsers strip every character
 * except digits and dots, using a regex with a five-second timeout. They then pick a unit from the
 * letters left in the lowercased text. The three volume methods share one lookup: they find the
 * node-stats pod by name, then its volume by name, both case-insensitively. For claim-backed total
 * capacity they fall back to persistent-volume data.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.NodeStats;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using Volume = GartaTro.AssetType.Kubernetes.DataModel.JsonSourceModels.Pods.Volume;

namespace GartaTro.AssetType.Ssh.Helpers
{
    public static class KubernetesHelpers
    {
        /// <summary>
        /// Returns the first address whose type matches case-insensitively, or null when the list
        /// is null or nothing matches.
        /// </summary>
        public static string GetAddress(List<Address> addresses, string type)
        {
            return addresses?.FirstOrDefault(x => string.Equals(x.Type, type, StringComparison.OrdinalIgnoreCase))?.AddressValue;
        }

        /// <summary>
        /// A null list, a missing condition or a status that bool.TryParse cannot read all leave
        /// status at its default, so the result is false.
        /// </summary>
        public static bool GetConditionStatus(List<Condition> conditions, string type)
        {
            bool.TryParse(conditions?.FirstOrDefault(x => string.Equals(x.Type, type, StringComparison.OrdinalIgnoreCase))?.Status, out bool status);
            return status;
        }

        /// <summary>
        /// Values containing m are millicores: "250m" strips to 250 and becomes 250 / 1000 = 0.25
        /// CPUs, rounded to two places. Other values must parse as whole numbers, so "2" gives 2,
        /// and text int.TryParse rejects gives 0.
        /// </summary>
        public static double GetCpuCountFromMillicoreValue(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (value.ToLower().Contains("m"))
                {
                    double.TryParse(Regex.Replace(value, "[^0-9.]", "", RegexOptions.None, TimeSpan.FromSeconds(5)), out double result);
                    return Math.Round(result / 1000, 2);
                }
                else
                {
                    int.TryParse(value, out int result);
                    return result;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the text line by line and returns the digits of the first line starting with
        /// "Non-terminated Pods:", so "Non-terminated Pods:  (12 in total)" gives 12. Returns 0
        /// when no line matches.
        /// </summary>
        public static int GetNonTerminatedNodes(string output)
        {
            Console.WriteLine("Starting to read the lines of the describe node output ...");

            using (StringReader reader = new StringReader(output))
            {
                string currentLine = reader.ReadLine();
                while (currentLine != null)
                {
                    if (currentLine.StartsWith("Non-terminated Pods:"))
                    {
                        int.TryParse(Regex.Replace(currentLine, "[^0-9.]", "", RegexOptions.None, TimeSpan.FromSeconds(5)), out int result);
                        return result;
                    }
                    currentLine = reader.ReadLine();
                }
            }

            return 0;
        }

        /// <summary>
        /// Only k and m are recognised, and k is tested first, so "16384ki" is read as KB and
        /// "512mi" as MB. Anything else, including a g suffix or a bare number, is read in
        /// inputUnit.
        /// </summary>
        public static double GetNodeItemSizeFromString(string value, StorageSizeUnit inputUnit = StorageSizeUnit.B, StorageSizeUnit outputUnit = StorageSizeUnit.B)
        {
            double result = 0;

            if (!string.IsNullOrWhiteSpace(value))
            {
                value = value.ToLower().Trim();
                double.TryParse(Regex.Replace(value, "[^0-9.]", "", RegexOptions.None, TimeSpan.FromSeconds(5)), out double number);
                
                if (value.Contains('k'))
                {
                    result = UnitConverter.ConvertStorageSizeUnit(number, StorageSizeUnit.KB, outputUnit, 2);
                }
                else if (value.Contains('m'))
                {
                    result = UnitConverter.ConvertStorageSizeUnit(number, StorageSizeUnit.MB, outputUnit, 2);
                }
                else
                {
                    result = UnitConverter.ConvertStorageSizeUnit(number, inputUnit, outputUnit, 2);
                }
            }

            return result;
        }

        /// <summary>
        /// Works like GetNodeItemSizeFromString but also maps g to GB, so "10gi" becomes 10 GB
        /// converted to outputUnit. Letters are tested in the order k, m, g, so a value holding
        /// both k and g is read as KB.
        /// </summary>
        public static double GetSizeValueFromString(string value, StorageSizeUnit inputUnit, StorageSizeUnit outputUnit = StorageSizeUnit.B)
        {
            double result = 0;

            if (!string.IsNullOrWhiteSpace(value))
            {
                value = value.ToLower().Trim();
                double.TryParse(Regex.Replace(value, "[^0-9.]", "", RegexOptions.None, TimeSpan.FromSeconds(5)), out double number);

                if (value.Contains('k'))
                {
                    result = UnitConverter.ConvertStorageSizeUnit(number, StorageSizeUnit.KB, outputUnit, 2);
                }
                else if (value.Contains('m'))
                {
                    result = UnitConverter.ConvertStorageSizeUnit(number, StorageSizeUnit.MB, outputUnit, 2);
                }
                else if (value.Contains('g'))
                {
                    result = UnitConverter.ConvertStorageSizeUnit(number, StorageSizeUnit.GB, outputUnit, 2);
                }
                else
                {
                    result = UnitConverter.ConvertStorageSizeUnit(number, inputUnit, outputUnit, 2);
                }
            }
            else
            {
                // Reached only for null, empty or whitespace input, where parsing fails. val
                // therefore stays 0, and zero is converted from MB.
                double.TryParse(value, out double val);

                result = UnitConverter.ConvertStorageSizeUnit(val, StorageSizeUnit.MB, outputUnit, 2);
            }

            return result;
        }

        public static int GetIntFromString(string value)
        {
            int.TryParse(value, out int val);
            return val;
        }

        /// <summary>
        /// Any non-null control-plane label value, even an empty one, marks the node as master.
        /// labels itself must not be null.
        /// </summary>
        public static string GetNodeRole(Labels labels)
        {
            if (labels.NodeRoleKubernetesIoControlPlane != null)
            {
                return "Master Node";
            }
            return "Worker Node";
        }

        /// <summary>
        /// Sums SizeBytes over non-null entries. The list itself must not be null, because foreach
        /// dereferences it.
        /// </summary>
        public static ulong GetAllImageSizeBytes(List<Image> images)
        {
            ulong size = 0;
            foreach (var image in images)
            {
                if (image != null)
                {
                    size += (ulong)image.SizeBytes;
                }
            }
            return size;
        }

        /// <summary>
        /// Prefers live node-stats capacity for the pod's volume, formatting the value and
        /// reparsing it as bytes. Only when that yields 0 and the volume is a claim does it search
        /// persistent volumes whose claimRef name equals the claim name. Their capacity, such as
        /// "5gi", is read as GB and converted to bytes, and a bare number is also taken as GB. The
        /// loop does not stop at a match, so the last matching volume wins.
        /// </summary>
        public static double GetVolumesTotalCapacityBytes(Volume volume, KubernetesNodeStatsRoot nodeStats, KubernetesPersistentVolumesRoot persistentVolumes, string podName)
        {
            var podStorageCapacity = (double)0;

            if (volume == null)
            {
                return podStorageCapacity;
            }

            if (nodeStats?.Pods != null)
            {
                // Pods without volume lists are skipped. Null pod or volume names compare as empty
                // strings, so they match only an empty podName or volume name.
                var result = nodeStats.Pods.Where(p => p.Volume != null && (p?.PodRef?.Name ?? string.Empty).Equals(podName, StringComparison.OrdinalIgnoreCase))
                    .SelectMany(v => v.Volume).Where(x => (x.Name ?? string.Empty).Equals(volume.Name, StringComparison.OrdinalIgnoreCase))?.FirstOrDefault();

                if (result != null)
                {
                    podStorageCapacity = GetSizeValueFromString(result?.CapacityBytes.ToString(), StorageSizeUnit.B, StorageSizeUnit.B);
                }
            }

            if (volume.VolumeType == "PersistentVolumeClaim")
            {
                if (persistentVolumes?.Items != null && podStorageCapacity == 0)
                {
                    foreach (var _persistentVol in persistentVolumes.Items)
                    {
                        var _claims = volume.PersistentVolumeClaim?.ClaimName ?? string.Empty;

                        if (_claims.Equals(_persistentVol.Spec?.ClaimRef?.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            podStorageCapacity = GetSizeValueFromString(_persistentVol.Spec?.Capacity?.Storage, StorageSizeUnit.GB, StorageSizeUnit.B);
                        }
                    }
                }
            }

            return podStorageCapacity;
        }

        /// <summary>
        /// Uses the same pod-then-volume lookup as the capacity method and returns AvailableBytes
        /// of the first match. It returns 0 when the volume, the stats or a match is missing, and
        /// has no persistent-volume fallback.
        /// </summary>
        public static double GetVolumesAvailableCapacityBytes(Volume volume, KubernetesNodeStatsRoot nodeStats, string podName)
        {
            var podStorageAvailable = (double)0;

            if (volume == null)
            {
                return podStorageAvailable;
            }

            if (nodeStats?.Pods != null)
            {
                var result = nodeStats.Pods.Where(p => p.Volume != null && (p?.PodRef?.Name ?? string.Empty).Equals(podName, StringComparison.OrdinalIgnoreCase))
                    .SelectMany(v => v.Volume).Where(x => (x.Name ?? string.Empty).Equals(volume.Name, StringComparison.OrdinalIgnoreCase))?.FirstOrDefault();

                if (result != null)
                {
                    return GetSizeValueFromString(result?.AvailableBytes.ToString(), StorageSizeUnit.B, StorageSizeUnit.B);
                }
            }

            return podStorageAvailable;
        }

        /// <summary>
        /// Uses the same lookup and returns UsedBytes of the first matching volume, or 0 when
        /// nothing matches.
        /// </summary>
        public static double GetVolumesUsedCapacityBytes(Volume volume, KubernetesNodeStatsRoot nodeStats, string podName)
        {
            if (volume == null)
            {
                return 0;
            }

            if (nodeStats?.Pods != null)
            {
                var result = nodeStats.Pods.Where(p => p.Volume != null && (p?.PodRef?.Name ?? string.Empty).Equals(podName, StringComparison.OrdinalIgnoreCase))
                    .SelectMany(v => v.Volume).Where(x => (x.Name ?? string.Empty).Equals(volume.Name, StringComparison.OrdinalIgnoreCase))?.FirstOrDefault();

                if (result != null)
                {
                    return GetSizeValueFromString(result?.UsedBytes.ToString(), StorageSizeUnit.B, StorageSizeUnit.B);
                }
            }

            return 0;
        }
    }
}
