/*
 * Fetches virtual machine entities through the managed-entity model with a fixed property list and
 * turns each property bag into a domain machine. The translator gets config, summary, guest and
 * runtime. This class then adds disk capacity and used space, worked out from the hardware device
 * list and file layout, plus guest-reported disks, string custom attributes and a backup flag.
 * Used space comes from the first source that applies: layout file sizes for thin disks, full
 * capacity for pre-allocated backings, then backing-reported space. The result is then clamped to
 * capacity. The backup flag checks custom field names and values against two static keyword
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GartaTro.vSphere.Proxy;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Translators;
using Microsoft.Extensions.Logging;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public class VirtualMachineModel : IVirtualMachineModel
    {
        private readonly IManagedEntityModel _managedEntityModel;
        private readonly IVirtualMachineTranslator _translator;
        private readonly ILogger<VirtualMachineModel> _logger;
        /// <summary>
        /// Built once for the type; each key groups custom field names that mark a machine as
        /// backed up, and lookups flatten all lists so the keys themselves are never matched.
        /// </summary>
        private static readonly Dictionary<string, List<string>> BackupCustomPropertyNames = InitializeBackupCustomPropertyNames();
        /// <summary>
        /// Text fragments searched for inside string custom field values; as with the name table,
        /// only the flattened lists are used.
        /// </summary>
        private static readonly Dictionary<string, List<string>> BackupCustomPropertyValues = InitializeBackupCustomPropertyValues();

        public VirtualMachineModel(IManagedEntityModel managedEntityModel, IVirtualMachineTranslator translator, ILogger<VirtualMachineModel> logger)
        {
            _managedEntityModel = managedEntityModel;
            _translator = translator;
            _logger = logger;
        }

        /// <summary>
        /// Asks for every virtual machine the session can reach; the property list must hold every
        /// key Translate reads, since summary, guest and runtime are read by indexer and a missing
        /// one throws.
        /// </summary>
        public async Task<List<VirtualMachine>> GetList(ClientSession session)
        {
            _logger.LogInformation("Starting virtual machine data retrieval");
            var virtualMachineManagedEntities = await
                _managedEntityModel
                    .Get(
                        session, 
                        new VirtualMachineDescriptor(),
                        new []{"summary", "config", "guest", "runtime", "layoutEx", "availableField", "value"}
                        );
            _logger.LogInformation("Retrieved {VMCount} virtual machine entities from vSphere", virtualMachineManagedEntities.Count);
            return Translate(virtualMachineManagedEntities);
        }

        /// <summary>
        /// Same property set as the other overload but limited to the given managed object ids; a
        /// null array throws before any server call, while an empty array is passed on unchanged.
        /// </summary>
        public async Task<List<VirtualMachine>> GetList(ClientSession session, string[] managedObjectIds)
        {
            if (managedObjectIds == null)
                throw new ArgumentNullException(nameof(managedObjectIds));

            _logger.LogInformation("Starting virtual machine data retrieval for {VMCount} specific VMs", managedObjectIds.Length);
            var virtualMachineManagedEntities = await
                    _managedEntityModel
                    .Get(session, new VirtualMachineDescriptor(), managedObjectIds,
                        new []{"summary", "config", "guest", "runtime", "layoutEx", "availableField", "value"});
            
            _logger.LogInformation("Retrieved {VMCount} virtual machine entities from vSphere", virtualMachineManagedEntities.Count);
            return Translate(virtualMachineManagedEntities);
        }

        /// <summary>
        /// Each dictionary is one machine's property bag; the five core properties are cast
        /// directly, so a value of another type throws InvalidCastException and stops the whole
        /// batch.
        /// </summary>
        private List<VirtualMachine> Translate(List<Dictionary<string, object>> virtualMachineManagedEntities)
        {
            
            var virtualMachines = new List<VirtualMachine>();
            var stopwatch = Stopwatch.StartNew();

            foreach (var dictionary in virtualMachineManagedEntities)
            {
                var config = (VirtualMachineConfigInfo)dictionary.GetValueOrDefault("config");
                var summary = (VirtualMachineSummary)dictionary["summary"];
                var guest = (GuestInfo)dictionary["guest"]; 
                var runtime = (VirtualMachineRuntimeInfo)dictionary["runtime"];
                var layoutEx = (VirtualMachineFileLayoutEx)dictionary.GetValueOrDefault("layoutEx");

                // An inaccessible or orphaned machine can come without config; it is skipped, as
                // hosts without config are, instead of failing the whole batch.
                if (config == null)
                {
                    _logger.LogWarning("Config object not found for Virtual Machine: {VMId}. Ignoring this machine.", summary.vm?.Value);
                    continue;
                }

                var virtualMachine = _translator.Translate(config, summary, guest, runtime);
                // Disk figures need both the hardware device list from config and the file layout,
                // so both are passed together.
                virtualMachine.Disks = GetVirtualMachineDisks(config, layoutEx);
                virtualMachine.GuestDisks = GetGuestOperativeSystemDisks(guest);
                // Default kept when custom field data is absent; it is replaced only when both
                // availableField and value are present.
                virtualMachine.ImageBackup = "Not Found";

                // With either property missing, the machine gets an empty attribute map and keeps
                // the default flag.
                if (dictionary.ContainsKey("availableField") && dictionary.ContainsKey("value"))
                {   
                    var availableFields = (CustomFieldDef[])dictionary["availableField"];
                    var customFieldValues = (CustomFieldValue[])dictionary["value"];

                    virtualMachine.CustomAttributes  = GetAvailableFieldValueDictionary(availableFields, customFieldValues);

                    //Setting the ImageBackup value for the VM object which will be used as either the ImageBackup value or Backup & Recovery Key/Value property in line data
                    virtualMachine.ImageBackup = GetVirtualMachineBackedUpStatus(availableFields, customFieldValues);
                }
                else
                {
                    virtualMachine.CustomAttributes = new Dictionary<string, string>();
                }

                virtualMachines.Add(virtualMachine);
            }

            stopwatch.Stop();
            // Timing is measured for every batch but logged only above 50 entities, e.g. a batch
            // of 51 machines logs its time and one of 50 does not.
            if (virtualMachineManagedEntities.Count > 50) // Only log performance info for larger batches
            {
                _logger.LogDebug("Translated {VMCount} virtual machines in {ElapsedMilliseconds}ms", virtualMachines.Count, stopwatch.ElapsedMilliseconds);
            }
            
            _logger.LogInformation("Virtual machine translation completed. Translated: {TranslatedCount}", virtualMachines.Count);
            return virtualMachines;
        }
        
        /// <summary>
        /// Builds one Disk per virtual disk device, keyed by the device key, with capacity and used
        /// bytes; the SCSI id is filled only for disks on known SCSI controllers.
        /// </summary>
        private static List<Disk> GetVirtualMachineDisks(VirtualMachineConfigInfo config, VirtualMachineFileLayoutEx layoutEx)
        {
            // Only virtual disk devices are kept, in the order of the device array; controllers
            // and other devices are skipped.
            if (config.hardware.device == null)
            {
                return new List<Disk>();
            }

            var virtualDisks = config.hardware.device.
                Where(virtualDevice => virtualDevice is VirtualDisk).
                Cast<VirtualDisk>().
                ToList();

            var layoutExFiles = layoutEx?.file;
            var layoutExDisks = layoutEx?.disk;
            // A disk carries only its controller key, so this map is needed to turn it into a bus
            // number for the instance id.
            var controllerKeyToBusNumber = BuildControllerKeyToBusNumberMapping(config);
            var disks = new List<Disk>();

            foreach (var virtualDisk in virtualDisks)
            {
                var disk = new Disk
                {
                    Key = virtualDisk.key
                };
                disks.Add(disk);

                // Disks on controllers that are not SCSI get no instance id; e.g. a disk on a
                // controller with bus number 0 at unit 2 gets scsi0:2.
                if (controllerKeyToBusNumber.TryGetValue(virtualDisk.controllerKey, out var busNumber))
                {
                    disk.VirtualDiskInstanceId = $"scsi{busNumber}:{virtualDisk.unitNumber}";
                }

                // The byte field is used when positive; otherwise kilobytes are scaled, e.g.
                // capacityInKB 10485760 gives 10737418240 bytes.
                if (virtualDisk.capacityInBytes > 0)
                {
                    disk.CapacityBytes = virtualDisk.capacityInBytes;
                }
                else
                {
                    disk.CapacityBytes = virtualDisk.capacityInKB * 1024;
                }

                // The layout sum is tried first and only for thin disks; a disk with no backing at
                // all counts as fully used.
                if (TryGetDiskBytesUsedFromDiskLayout(virtualDisk, layoutExFiles, layoutExDisks, out var layoutExBytesUsed))
                {
                    disk.UsedBytes = layoutExBytesUsed;
                }
                else if (IsDiskFullyProvisioned(virtualDisk))
                {
                    disk.UsedBytes = disk.CapacityBytes;
                }
                else
                {
                    disk.UsedBytes = virtualDisk.backing != null ? GetUsedBytesFromBackingInfo(virtualDisk.backing, disk.CapacityBytes) : disk.CapacityBytes;
                }
            }

            // Final clamp over all disks: a zero result, such as the 0 returned for backings
            // GetUsedBytesFromBackingInfo does not list, becomes the capacity, and no value is
            // left above capacity.
            foreach (var disk in disks)
            {
                if (disk.UsedBytes == 0 || disk.UsedBytes > disk.CapacityBytes)
                {
                    disk.UsedBytes = disk.CapacityBytes;
                }
            }

            return disks;
        }

        /// <summary>
        /// Maps each SCSI controller's device key to its bus number; if a key repeats, the last
        /// controller wins.
        /// </summary>
        private static Dictionary<int, int> BuildControllerKeyToBusNumberMapping(VirtualMachineConfigInfo config)
        {
            var controllerKeyToBusNumber = new Dictionary<int, int>();
            var scsiControllers = config.hardware.device
                .Where(device => device is VirtualSCSIController)
                .Cast<VirtualSCSIController>();

            foreach (var controller in scsiControllers)
            {
                controllerKeyToBusNumber[controller.key] = controller.busNumber;
            }

            return controllerKeyToBusNumber;
        }

        /// <summary>
        /// Implements a storage usage approach based on VirtualMachineFileLayoutEx, calculating
        /// actual used storage by determining which VM files are on each disk.
        /// </summary>
        /// <param name="disk">The virtual disk being processed</param>
        /// <param name="layoutExFile">File layout information from the VM</param>
        /// <param name="layoutExDisk">Disk layout mapping information</param>
        /// <param name="bytesUsed">Output parameter for the calculated used bytes</param>
        /// <returns>True if storage usage was successfully calculated from file layout, false if fallback needed</returns>
        private static bool TryGetDiskBytesUsedFromDiskLayout(VirtualDisk disk, VirtualMachineFileLayoutExFileInfo[] layoutExFile, VirtualMachineFileLayoutExDiskLayout[] layoutExDisk, out long bytesUsed)
        {
            // Zero is set first so every false return leaves it at zero; callers use the value
            // only when true comes back.
            bytesUsed = 0;

            // Both file and disk layout arrays are needed to link a disk to file sizes; without
            // either, the caller falls back to the other rules.
            if (layoutExFile == null || layoutExFile.Length == 0 || layoutExDisk == null || layoutExDisk.Length == 0)
            {
                return false;
            }

            // Determine if disk is truly thin provisioned using vSphere API properties
            bool isThinProvisioned = false;
            // Only disks judged thin here are summed from the layout; every other backing makes
            // this method return false so the capacity or backing rules apply.
            switch (disk.backing)
            {
                case VirtualDiskFlatVer2BackingInfo vbacking:
                    // For FlatVer2, use the thinProvisioned property directly
                    isThinProvisioned = vbacking.thinProvisioned;
                    break;
                case VirtualDiskSeSparseBackingInfo:
                    // SE Sparse disks are always thin provisioned
                    isThinProvisioned = true;
                    break;
                // A sparse disk that reports any used space is treated as not thin here, so its
                // usage comes from the backing's spaceUsedInKB instead of the layout.
                case VirtualDiskSparseVer1BackingInfo _:
                    // For Sparse disks (VM has used snapshots), consider empty disk (0 KB used) as thin
                    isThinProvisioned = disk.backing is VirtualDiskSparseVer1BackingInfo sparseBacking && sparseBacking.spaceUsedInKB == 0;
                    break;
                case VirtualDiskSparseVer2BackingInfo _:
                    // For Sparse disks (VM has used snapshots), consider empty disk (0 KB used) as thin
                    isThinProvisioned = disk.backing is VirtualDiskSparseVer2BackingInfo sparseBacking2 && sparseBacking2.spaceUsedInKB == 0;
                    break;
                default:
                    // Unknown backing type, default to thick provisioned for safety
                    isThinProvisioned = false;
                    break;
            }

            // If the disk is not thin provisioned, do not try to load by file layout
            if (!isThinProvisioned)
            {
                return false;
            }

            // Layout entries are matched to the disk by device key; every file key in every unit
            // of the chain is looked up and its size is added.
            var diskLayouts = layoutExDisk.Where(diskLayout => diskLayout.key == disk.key).ToList();
            var gotUsage = false;

            if (diskLayouts.Any())
            {
                foreach (var diskLayout in diskLayouts)
                {
                    // Example: a chain whose units list files of 4096 and 2000000 bytes gives
                    // bytesUsed 2004096.
                    foreach (var fileKey in diskLayout.chain.SelectMany(diskUnit => diskUnit.fileKey))
                    {
                        var fileLayout = Array.Find(layoutExFile, fileLayout => fileLayout.key == fileKey);
                        // File keys with no matching file entry are skipped; true is returned only
                        // if at least one size was added, so a disk whose files are all unmatched
                        // falls back.
                        if (fileLayout != null)
                        {
                            gotUsage = true;
                            bytesUsed += fileLayout.size;
                        }
                    }
                }
            }

            return gotUsage;
        }


        /// <summary>
        /// Determines if a disk is fully provisioned by checking if its backing type
        /// represents pre-allocated storage (typically thick provisioned).
        /// </summary>
        /// <param name="disk">The virtual disk to check</param>
        /// <returns>True if the disk is fully provisioned, false otherwise</returns>
        private static bool IsDiskFullyProvisioned(VirtualDisk disk)
        {
            // This will also check the DeviceBackingInfo and if it is ethier VirtualDiskRawDiskMappingVer1BackingInfo,VirtualDiskRawDiskVer2BackingInfo
            // VirtualDiskPartitionedRawDiskVer2BackingInfo or VirtualDiskFlatVer1BackingInfo then return true.

            // DeviceBackingInfo does not exist in the object, return false.
            if (disk.backing == null)
            {
                return false;
            }

            // Return true if the DeviceBackingInfo is VirtualDiskRawDiskMappingVer1BackingInfo, VirtualDiskRawDiskVer2BackingInfo, 
            // VirtualDiskPartitionedRawDiskVer2BackingInfo, VirtualDiskFlatVer1BackingInfo. Otherwise return false.
            if (disk.backing is VirtualDiskRawDiskMappingVer1BackingInfo or VirtualDiskRawDiskVer2BackingInfo or VirtualDiskPartitionedRawDiskVer2BackingInfo or VirtualDiskFlatVer1BackingInfo)
            {
                // FlatVer2 is not in this set, so a FlatVer2 disk that failed the layout sum goes
                // on to GetUsedBytesFromBackingInfo, which gives it full capacity.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Extracts used storage bytes from EvteTo disk backing information.
        /// Different disk provisioning types store usage information differently.
        /// </summary>
        /// <param name="diskBackingInfo">The EvteTo disk backing information (type depends on provisioning)</param>
        /// <param name="fallbackUsedBytes">Fallback value for thick disks where usage equals capacity</param>
        /// <returns>Number of bytes actually used on the storage</returns>
        private static long GetUsedBytesFromBackingInfo(VirtualDeviceBackingInfo diskBackingInfo, long fallbackUsedBytes)
        {
            // Gets the fallback used space for a disk that failed the layout sum and is not
            // pre-allocated; GetVirtualMachineDisks passes the disk capacity as the fallback
            // value.
            switch (diskBackingInfo)
            {
                case VirtualDiskFlatVer2BackingInfo:
                    // Thick disk: Used space equals total capacity (pre-allocated)
                    return fallbackUsedBytes;

                // Kilobytes are scaled to bytes, e.g. spaceUsedInKB 2048 gives 2097152.
                case VirtualDiskSparseVer1BackingInfo sparseBackingV1:
                    // VM has used a snapshot on a thin provisioned disk
                    return sparseBackingV1.spaceUsedInKB * 1024;

                case VirtualDiskSparseVer2BackingInfo sparseBackingV2:
                    // VM has used a snapshot on a thin provisioned disk
                    return sparseBackingV2.spaceUsedInKB * 1024;

                // An SE sparse disk whose layout sum failed lands here; its 0 is later replaced by
                // capacity in GetVirtualMachineDisks.
                default:
                    // Unknown or unsupported disk backing type
                    return 0;
            }
        }
        
        /// <summary>
        /// Extracts guest operating system disk information from EvteTo Tools data.
        /// This information is only available when EvteTo Tools is running and reporting disk usage.
        /// </summary>
        /// <param name="guestInfo">EvteTo Tools guest information containing disk data</param>
        /// <returns>List of guest OS disks with path, capacity, and free space information</returns>
        private static List<GuestDisk> GetGuestOperativeSystemDisks(GuestInfo guestInfo)
        {
            // The guest info itself is dereferenced, so it must be non-null; one GuestDisk is made
            // per reported entry, in the same order.
            return guestInfo.disk?.Select(guestDisk => new GuestDisk
            {
                Path = guestDisk.diskPath,               // Guest OS mount point (e.g., "/u01", "D:\")
                CapacityBytes = guestDisk.capacity,      // Total guest disk capacity in bytes
                FreeSpaceBytes = guestDisk.freeSpace    // Available guest disk space in bytes
            })?.ToList() ?? [];                         // Return empty list if no guest disk data available
        }


        /// <summary>
        /// Maps attribute names to their string values; a null argument gives an empty map.
        /// </summary>
        private static Dictionary<string, string> GetAvailableFieldValueDictionary(CustomFieldDef[] availableFields, CustomFieldValue[] customFieldValues)
        {
            if (availableFields == null || customFieldValues == null)
            {
                return new Dictionary<string, string>();
            }

            // Only string values count; if a field key appears more than once the last value wins,
            // and a null value becomes an empty string.
            var stringValuesByKey = customFieldValues
                .OfType<CustomFieldStringValue>()
                .GroupBy(field => field.key)
                .ToDictionary(group => group.Key, group => group.Last().value ?? string.Empty);

            // Definitions that are null, have a blank name or have no string value are dropped;
            // when two definitions share a name, the last one's key supplies the value, e.g. two
            // fields named Owner with keys 5 and 9 give the value stored under 9.
            var attributes = availableFields
                .Where(field => field != null && !string.IsNullOrWhiteSpace(field.name) && stringValuesByKey.ContainsKey(field.key))
                .GroupBy(field => field.name)
                .ToDictionary(group => group.Key, group =>
                {
                    var key = group.Last().key;
                    return stringValuesByKey.TryGetValue(key, out var value) ? value : string.Empty;
                });

            return attributes;
        }


        /// <summary>
        /// Implements a keyword-based approach to identify
        /// backup technologies by checking specific custom properties and values.
        /// Note: This implemented keyword-based approach could have some limitations in which different versions of
        /// backup/third-party application keywords may not be captured by this approach.
        /// </summary>
        private static string GetVirtualMachineBackedUpStatus(CustomFieldDef[] availableFields, CustomFieldValue[] customFieldValues)
        {
            // Returns the same text as the default set in Translate, so a null array and a machine
            // with no match look alike to callers.
            if (availableFields == null || customFieldValues == null)
            {
                return "Not Found";
            }

            // Both keyword tables are flattened on each call; the product keys only group the
            // entries.
            var backupTechnologyPropertyNames = BackupCustomPropertyNames
                .SelectMany(names => names.Value)
                .ToList();

            var backupTechnologyPropertyValuePatterns = BackupCustomPropertyValues
                .SelectMany(values => values.Value)
                .ToList();

            // Only string values count for both checks; values of other types never mark a machine
            // as backed up.
            var existingCustomPropertyInstances = customFieldValues
                .OfType<CustomFieldStringValue>()
                .ToList();

            // Step 1: Check for backup by exact property name match
            if (Array.Exists(availableFields, availableField =>
                    backupTechnologyPropertyNames.Exists(name => name.Equals(availableField.name, StringComparison.OrdinalIgnoreCase)) &&
                    existingCustomPropertyInstances.Exists(property => property.key == availableField.key)))
            {
                return "Yes";
            }

            // Step 2: Check for backup by property value keywords
            if (existingCustomPropertyInstances.Exists(customProperty =>
                    customProperty.value != null &&
                    backupTechnologyPropertyValuePatterns.Exists(value => customProperty.value.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0)))
            {
                return "Yes";
            }

            // No backup technology detected
            return "Not Found";
        }

        /// <summary>
        /// Whole field names, compared to definition names without regard to case.
        /// </summary>
        private static Dictionary<string, List<string>> InitializeBackupCustomPropertyNames()
        {
            return new Dictionary<string, List<string>>
            {
                {
                    "avamar", new List<string>
                    {
                        "LastSuccessfulBackup-com.dellemc.avamar"
                    }
                },
                {
                    "commvault", new List<string>
                    {
                        "Last Backup"
                    }
                },
                {
                    "ecdm", new List<string>
                    {
                        "Last Dell EMC ECDM Backup",
                        "Last EMC ECDM Backup",
                        "Last Dell EMC PowerProtect Backup"
                    }
                },
                {
                    "netbackup", new List<string>
                    {
                        "NB_LAST_BACKUP"
                    }
                },
                {
                    "networker", new List<string>
                    {
                        "Last EMC vProxy Backup"
                    }
                }
            };
        }

        /// <summary>
        /// Fragments matched as substrings of field values, not of field names.
        /// </summary>
        private static Dictionary<string, List<string>> InitializeBackupCustomPropertyValues()
        {
            return new Dictionary<string, List<string>>
            {
                {
                    "veeam", new List<string>
                    {
                        "Veeam Backup"
                    }
                }
            };
        }
        
    }
}
