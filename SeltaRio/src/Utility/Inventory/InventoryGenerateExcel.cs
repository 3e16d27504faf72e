/*
 * Turns one parsed inventory JSON document into Excel workbooks built with the Open XML SDK:
 * either a single inventory workbook, or a zip holding that workbook plus a second EvteTo
 * workbook. The public entry points parse the first JSON file and pass the InventoryInfo to
 * GenerateExcel or GeneratePerformanceExcel. They report success or failure through
 * IInventoryCallbacks and remove the JSON files through CleanUpFiles. Each workbook is filled by
 * tab generators called in a fixed order; each projects servers, disks, guest VMs or custom
 * attributes into row objects and inserts one worksheet. All tabs of a workbook share one string
 * dictionary, which is written out only after the last tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.IO;
using SeltaRio.Helper;
using SeltaRio.Utility.Inventory.Tabs;
using SeltaRio.Utility.Json;
using System.IO.Compression;
using System.Threading;
using SeltaRio.Models.Entities;

namespace SeltaRio.Utility.Inventory
{
    /// <summary>
    /// Holds no fields, so each call works only from its arguments, static helpers and settings
    /// read through AppRunner and the command-line and meta-file helpers.
    /// </summary>
    public class InventoryGenerateExcel : IInventoryGenerateExcel
    {
        /// <summary>
        /// Parses only the first file in the list and waits on the parse task through Result.
        /// Returns true when at least one server that hosts VMs carries a non-empty vCenter custom
        /// attribute, because RetrieveESXHosts already drops every host without one.
        /// </summary>
        public bool HasVCenter(List<string> jsonFilenames)
        {
            var result = JsonParser.ParseFile<InventoryInfo>(jsonFilenames.FirstOrDefault()); var apiResult =  result.Result;
            return RetrieveESXHosts(apiResult).Any();
        }

        /// <summary>
        /// Runs parsing and generation as two separately guarded steps. Either failure is traced,
        /// reported through OnErrorDuringExcelGeneration with true as the second argument, followed
        /// by CleanUpFiles, and ends the method without raising OnExcelFileSaved. Only the first
        /// JSON file is parsed, yet CleanUpFiles is given the whole list.
        /// </summary>
        public async Task BeginGeneratingExcel(
           List<string> jsonFilenames,
           string outputFilename,
           IInventoryCallbacks callBacks,
           ITargetManagerOptions options,
           bool cleanUpFiles,
           CancellationToken cancellationToken = default)
        {
            InventoryInfo parsedFile;
            try
            {
                // FirstOrDefault picks the first path, so any further files in the list contribute
                // no data to the workbook.
                parsedFile = (await JsonParser.ParseFile<InventoryInfo>(jsonFilenames.FirstOrDefault()));
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error occured while trying to parse the json file[s]", ex);
                callBacks.OnErrorDuringExcelGeneration("There was an error while attempting to parse your data.", true);
                // Cleanup runs before the return, so the JSON files are removed even though no
                // workbook was produced, unless the SaveInventoryJson setting keeps them.
                CleanUpFiles(jsonFilenames);
                return;
            }

            try
            {
                // A failed tab does not come back as false here: GenerateExcel throws instead, and
                // that exception lands in the catch below.
                await GenerateExcel(parsedFile, outputFilename, options);
            }
            catch(Exception ex)
            {
                AppRunner.Trace.Error("There was an error while generating your excel sheet", ex);
                callBacks.OnErrorDuringExcelGeneration("There was an error while generating your excel sheet.", true);
                CleanUpFiles(jsonFilenames);
                return;
            }

            // With cleanUpFiles false, the JSON files are kept and OnExcelFileSaved is not raised;
            // the caller then raises it itself.
            if (cleanUpFiles)
            {
                CleanUpFiles(jsonFilenames);
                callBacks.OnExcelFileSaved(outputFilename);
            }
        }

        /// <summary>
        /// Builds two temporary workbooks, packs them into an in-memory zip, writes the zip to
        /// outputFilename and then removes the temporary workbooks and the JSON files. One try
        /// covers every step, so a parse error, a failed inventory tab, an I/O error or a zip error
        /// all produce the same trace and the same error callback. OnExcelFileSaved is raised only
        /// after every step, including the deletes, has succeeded.
        /// </summary>
        public async Task BeginGeneratingZip(
            List<string> jsonFilenames,
            string outputFilename,
            IInventoryCallbacks callBacks,
            ITargetManagerOptions options,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // The JSON is parsed once here, and this instance feeds both workbooks.
                InventoryInfo parsedFile = (await JsonParser.ParseFile<InventoryInfo>(jsonFilenames.FirstOrDefault()));

                // Only the bare name survives, since the directory and extension are dropped, so
                // both temporary workbooks are created relative to the current working directory.
                // For example, an outputFilename of reports/inv.zip yields inv.xlsx and
                // inv_EvteTo.xlsx.
                string fileNameWith = Path.GetFileNameWithoutExtension(outputFilename);

                string excelOutputFilename = fileNameWith + ".xlsx";
                // The inventory workbook is generated directly, so a generation error throws into
                // the catch below, which reports it once and stops before the archive is built.
                await GenerateExcel(parsedFile, excelOutputFilename, options);

                string guestVMPerfFileName = fileNameWith + "_" + "EvteTo" + ".xlsx";
                // Both workbooks follow the same CaptureApplications option for their application
                // tabs.
                var generateApplicationTab = options.CaptureApplications;
                // Unlike GenerateExcel, GeneratePerformanceExcel does not throw when a tab fails;
                // a failed tab there is only traced and does not stop that workbook from being
                // saved.
                await GeneratePerformanceExcel(guestVMPerfFileName, parsedFile, generateApplicationTab);

                byte[] archiveFile;
                using (var archiveStream = new MemoryStream())
                {
                    // The third argument keeps archiveStream open when the archive is disposed.
                    // The archive has to be disposed first so its entries and directory are
                    // written out before ToArray copies the bytes.
                    using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Create, true))
                    {
                        // The entry name is the same relative file name used on disk, so the
                        // archive holds two top-level entries, such as inv.xlsx and
                        // inv_EvteTo.xlsx in the example above.
                        archive.CreateEntryFromFile(excelOutputFilename, excelOutputFilename);
                        archive.CreateEntryFromFile(guestVMPerfFileName, guestVMPerfFileName);
                    }

                    archiveFile = archiveStream.ToArray();
                }

                // The whole archive is held in memory and written in one call, replacing any
                // existing file at outputFilename.
                File.WriteAllBytes(outputFilename, archiveFile);
                CleanUpFiles(jsonFilenames);
                // The temporary workbooks are removed directly with File.Delete, not through
                // CleanUpFiles, so the SaveInventoryJson setting keeps only the JSON files.
                File.Delete(excelOutputFilename);
                File.Delete(guestVMPerfFileName);
                callBacks.OnExcelFileSaved(outputFilename);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error occured while trying to parse the json file[s]", ex);
                callBacks.OnErrorDuringExcelGeneration("There was an error while attempting to parse your data.", true);
                CleanUpFiles(jsonFilenames);
            }
        }

        /// <summary>
        /// Returns true without deleting anything when the SaveInventoryJson command-line setting
        /// is on. Otherwise it tries every path independently: a delete that throws is traced with
        /// the file's name and the loop moves on. The result is false if at least one delete
        /// failed, and an empty list yields true.
        /// </summary>
        private bool CleanUpFiles(List<string> jsonFilenames)
        {
            if (SeltaRio.Helper.CommandLineArgsHelper.SaveInventoryJson)
            {
                return true;
            }

            string currentFile = "";
            bool cleanUpErrorOccured = false;
            foreach (string jsonFileName in jsonFilenames)
            {
                try
                {
                    // The name is captured before the delete so the trace in the catch names the
                    // file that failed, without its directory.
                    currentFile = Path.GetFileName(jsonFileName);
                    File.Delete(jsonFileName);
                }
                catch (Exception ex)
                {
                    AppRunner.Trace.Error("An error occured while trying to clean up the files. Current File --- " + currentFile, ex);
                    cleanUpErrorOccured = true;
                }
            }

            return !cleanUpErrorOccured;
        }

        /// <summary>
        /// Creates the inventory workbook at output and fills it tab by tab. Each tab generator
        /// catches its own exceptions and returns false, so every tab is still attempted after one
        /// fails, and the failures are then gathered into tabError. When nothing failed, the shared
        /// strings are written last, after every tab has used the dictionary, and the workbook is
        /// saved.
        /// </summary>
        private async Task GenerateExcel(InventoryInfo parsedFile, string output, ITargetManagerOptions options)
        {
            var generateApplicationsTab = options.CaptureApplications;
            using (var spreadSheet = SpreadsheetDocument.Create(output, SpreadsheetDocumentType.Workbook))
            {
                // Handed to every tab and only turned into the shared string part at the end, so
                // any new tab must be generated before GenerateSharedStrings runs.
                Dictionary<string, int> sharedStringDictionary = new Dictionary<string, int>();

                var workbookPart = spreadSheet.AddWorkbookPart();
                // Runs before any tab so the workbook part is prepared when the first worksheet is
                // inserted into it.
                ExcelHelper.GenerateWorkbookPart(workbookPart);

                // The tabs run strictly one after another in this order, each awaited before the
                // next, since they all write into the same workbook part and the same dictionary.
                var detailsTabComplete = await GenerateDetailsTab(workbookPart, sharedStringDictionary);
                var serverTabComplete = await GenerateServerTab(parsedFile, workbookPart, sharedStringDictionary);
                var gpuTabComplete = await GenerateGPUTab(parsedFile, workbookPart, sharedStringDictionary);
                var hypervisorTabComplete = await GenerateHypervisorTab(parsedFile, workbookPart, sharedStringDictionary);
                var serverDiskTabComplete = await GenerateServerDiskTab(parsedFile, workbookPart, sharedStringDictionary);
                var serverClusterTabComplete = await GenerateCusterDiskTab(parsedFile, workbookPart, sharedStringDictionary);
                var vmTabComplete = await GenerateVmTab(parsedFile, workbookPart, sharedStringDictionary);
                var customAttritbuteTab = await GenerateCustomAttributeTab(parsedFile, workbookPart, sharedStringDictionary);

                // Collects a readable list of failed tabs for the trace, for example " -- GPU Tab
                // -- VMs Tab" when those two fail; only whether it is empty decides if the method
                // throws.
                var tabError = "";
                if (!detailsTabComplete)
                {
                    tabError = " -- Details Tab";
                }
                if (!serverTabComplete)
                {
                    tabError = " -- Servers Tab";
                }
                if(!gpuTabComplete)
                {
                    tabError += " -- GPU Tab";
                }

                if (!hypervisorTabComplete)
                {
                    tabError += " -- Hypervisors Tab";
                }

                if (!serverDiskTabComplete)
                {
                    tabError += " -- Server Disks Tab";
                }

                if (!serverClusterTabComplete)
                {
                    tabError += " -- Clusters Tab";
                }

                if (!vmTabComplete)
                {
                    tabError += " -- VMs Tab";
                }

                if (!customAttritbuteTab)
                {
                    tabError += " -- Custom Attribute Tab";
                }

                // Applications tab is optional
                if (generateApplicationsTab)
                {
                    // Runs only when CaptureApplications is set, after all other tabs, and a
                    // failure here counts like any other tab failure.
                    var installedAppTabComplete = await GenerateInstalledAppTab(parsedFile, workbookPart, sharedStringDictionary);
                    if (!installedAppTabComplete)
                    {
                        tabError += " -- Installed Application Tab";
                    }
                }

                if (!string.IsNullOrEmpty(tabError))
                {
                    AppRunner.Trace.Info("Errors generating tab[s] " + tabError);
                    // Throwing inside the using block disposes the document without a shared
                    // string part. The caller (BeginGeneratingExcel or BeginGeneratingZip)
                    // catches this, reports the failure and removes the JSON files.
                    throw new Exception();
                }

                // Reached only when every tab succeeded; the part is built from the complete
                // dictionary and the workbook is saved before the using block disposes the
                // document.
                SharedStringTablePart shareStringPart = workbookPart.AddNewPart<SharedStringTablePart>();
                ExcelHelper.GenerateSharedStrings(shareStringPart, sharedStringDictionary);
                workbookPart.Workbook.Save();
            }
        }

        /// <summary>
        /// Produces one row per server whose hostsVMs flag is false. Each server is paired with the
        /// disks whose machineName equals its name and that are not cluster devices. Capacity is
        /// the sum of blocks times blockSize over those disks, divided by
        /// Helpers.THREE_BYTES_LEVELS and rounded, so a server with no matching disk gets 0. Any
        /// exception in the projection or the insert is traced and reported as false.
        /// </summary>
        private async Task<bool> GenerateServerTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            // The IP columns read the attributes Ip-Address-0 to Ip-Address-3; a missing one
            // leaves its cell null, and further addresses are not shown.
            var propertyNamePrefix = "Ip-Address-";
            try
            {
                // Math.Round with no mode rounds halves to even, so a quotient of 2.5 becomes 2
                // and 3.5 becomes 4 before Convert.ToInt64.
                var ServerList = new List<ServerTab>(parsedFile.servers.Where(w => w.hostsVMs == false).Select(s => new { Server = s, Disk = parsedFile.disks.Where(w => w.machineName == s.name && w.isClusterDevice == false) })
                .Select(s => new ServerTab
                {
                    name = s.Server.name,
                    operatingSystem = s.Server.operatingSystem,
                    manufacturer = s.Server.manufacturer,
                    model = s.Server.model,
                    sockets = s.Server.sockets,
                    cores = s.Server.cores,
                    description = s.Server.description,
                    cpuGHz = s.Server.cpuGHz,
                    physicalMemoryKB = s.Server.physicalMemoryKB,
                    localCapacityGB = Convert.ToInt64(Math.Round(s.Disk.Sum(su => su.blocks * su.blockSize) / Helpers.THREE_BYTES_LEVELS)),
                    freeCapacityGB = Convert.ToInt64(Math.Round(s.Disk.Sum(su => su.blocksFree * su.blockSize) / Helpers.THREE_BYTES_LEVELS)),
                    Ip1 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "0").FirstOrDefault()?.value,
                    Ip2 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "1").FirstOrDefault()?.value,
                    Ip3 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "2").FirstOrDefault()?.value,
                    Ip4 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "3").FirstOrDefault()?.value,
                    ServiceTag1 = s.Server.serviceTag
                }).ToList());

                await ExcelHelper.InsertWorksheet(workbookPart, ServerList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Servers Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Produces one row per GPU found in a server's custom attributes, for every server whether
        /// or not it hosts VMs. The loop bound is the larger of the counts of GPU-Vendor- and
        /// GPU-Card-Model- attributes, and index i looks up GPU-Vendor-i and GPU-Card-Model-i.
        /// </summary>
        private async Task<bool> GenerateGPUTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var gpuList = new List<GPUTab>();
                foreach (var server in parsedFile.servers)
                {
                    IEnumerable<CustomAttribute> gpuVendors = server.custom.Where(x => x.name.StartsWith("GPU-Vendor-"));
                    IEnumerable<CustomAttribute> gpuModels = server.custom.Where(x => x.name.StartsWith("GPU-Card-Model-"));
                    int numberOfGpus = new List<int> { gpuVendors.Count(), gpuModels.Count() }.Max();
                    for (int i = 0; i < numberOfGpus; ++i)
                    {
                        string vendorName = gpuVendors.Where(w => w.name == "GPU-Vendor-" + i).FirstOrDefault()?.value;
                        string modelName = gpuModels.Where(w => w.name == "GPU-Card-Model-" + i).FirstOrDefault()?.value;
                        // Concatenating a null string gives empty text, so a missing vendor or
                        // model leaves just the other part after Trim; for example, vendor X with
                        // no model gives X. When both are missing the text is empty and no row is
                        // added.
                        string gpu = (vendorName + " " + modelName).Trim();
                        if(!string.IsNullOrEmpty(gpu))
                        {
                            GPUTab gpuObj = new GPUTab
                            {
                                Server = server.name,
                                ServiceTag = server.serviceTag,
                                OS = server.operatingSystem,
                                GPU = gpu
                            };

                            gpuList.Add(gpuObj);
                        }
                    }
                }
                await ExcelHelper.InsertWorksheet(workbookPart, gpuList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the GPU Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Produces one row per server with hostsVMs true, using the same local-disk pairing and
        /// capacity rounding as the Servers tab, plus data center, cluster, guest VM count, host
        /// status and boot time.
        /// </summary>
        private async Task<bool> GenerateHypervisorTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            var propertyNamePrefix = "Ip-Address-";
            try
            {
                // numberOfNics is the total of the NumNICs attribute over the host's guest VMs,
                // not a count of the host's own adapters. Convert.ToInt32 turns a missing
                // attribute into 0, so VMs with 2, none and 3 give 5, while non-numeric text
                // throws and fails the whole tab. BootTime is null when the host has no BootTime
                // attribute, because the pattern match fails on null.
                var hypervisorList = new List<HypervisorTab>(parsedFile.servers.Where(w => w.hostsVMs == true).Select(s => new { Server = s, Disk = parsedFile.disks.Where(w => w.machineName == s.name && w.isClusterDevice == false) })
                .Select(s => new HypervisorTab
                {
                    name = s.Server.name,
                    operatingSystem = s.Server.operatingSystem,
                    dataCenter = s.Server.custom.Where(w => w.name == "datacenter").FirstOrDefault()?.value,
                    cluster = s.Server.clusterName,
                    manufacturer = s.Server.manufacturer,
                    model = s.Server.model,
                    sockets = s.Server.sockets,
                    cores = s.Server.cores,
                    description = s.Server.description,
                    cpuGHz = s.Server.cpuGHz,
                    physicalMemoryKB = s.Server.physicalMemoryKB,
                    localCapacityGB = Convert.ToInt64(Math.Round(s.Disk.Sum(su => su.blocks * su.blockSize) / Helpers.THREE_BYTES_LEVELS)),
                    freeCapacityGB = Convert.ToInt64(Math.Round(s.Disk.Sum(su => su.blocksFree * su.blockSize) / Helpers.THREE_BYTES_LEVELS)),
                    numberOfNics = s.Server.guestVMs.Sum(su => Convert.ToInt32(su.custom.Where(w => w.name == "NumNICs").FirstOrDefault()?.value)),
                    numberOfHbas = GetCustomAttributeNum<long?>(s.Server.custom, "NumHBAs"),
                    Ip1 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "0").FirstOrDefault()?.value,
                    Ip2 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "1").FirstOrDefault()?.value,
                    Ip3 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "2").FirstOrDefault()?.value,
                    Ip4 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "3").FirstOrDefault()?.value,
                    ConfigStatus = HostConnectInfoOverallStatusHelper.ConvertHostConnectInfoOverallStatus(s.Server.custom.Where(w => w.name == "HostConnectInfoOverallStatus").FirstOrDefault()?.value),
                    BootTime = s.Server.custom.Where(w => w.name == "BootTime").FirstOrDefault() is CustomAttribute hostBootTime ? Helpers.ConvertDateTimeStringToString(hostBootTime.value, true) : null,
                    CpuThreads = GetCustomAttributeNum<long?>(s.Server.custom, "NumCpuThreads"),
                    guestVmCount = s.Server.guestVMs.Count()
                }).ToList());

                await ExcelHelper.InsertWorksheet(workbookPart, hypervisorList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Hypervisors Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Writes the rows from RetrieveESXHosts, so only hosts with a vCenter attribute appear;
        /// any exception thrown while building them is caught and traced here.
        /// </summary>
        private async Task<bool> GenerateESXHostsTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var esxHostList = RetrieveESXHosts(parsedFile);
                await ExcelHelper.InsertWorksheet(workbookPart, esxHostList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the esx hosts Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Builds one row per server with hostsVMs true, then keeps only rows whose VCenter value,
        /// read from the host's vCenter attribute, is non-empty. HasVCenter relies on this filter,
        /// so changing it changes what HasVCenter reports. It has no catch of its own, so
        /// exceptions go to the caller.
        /// </summary>
        private List<ExcelESXHostsTab> RetrieveESXHosts(InventoryInfo parsedFile)
        {
            var propertyNamePrefix = "Ip-Address-";
            // NetClockSpeed multiplies cpuGHz by the core count before ToDecimalAmount(2); for
            // example, 2.1 and 16 cores give 33.6. UsedLocalCapacity subtracts the rounded free
            // figure from the rounded total, so it equals TotalLocalCapacity minus
            // FreeLocalCapacity as shown in the sheet. NicCount counts the host's own nics list,
            // unlike the Hypervisors tab, and only three IP columns are filled.
            var esxHostList = new List<ExcelESXHostsTab>(parsedFile.servers.Where(w => w.hostsVMs == true).Select(s => new { Server = s, Disk = parsedFile.disks.Where(w => w.machineName == s.name && w.isClusterDevice == false) })
                .Select(s => new ExcelESXHostsTab
                {
                    Name = s.Server.name,
                    DataCenter = s.Server.custom.Where(w => w.name == "datacenter").FirstOrDefault()?.value,
                    VCenter = s.Server.custom.Where(w => w.name == "vCenter").FirstOrDefault()?.value,
                    ClusterName = s.Server.clusterName,
                    OS = s.Server.operatingSystem,
                    Manufacturer = s.Server.manufacturer,
                    Model = s.Server.model,
                    SerialNumber = s.Server.serviceTag,
                    CPUSockets = s.Server.sockets,
                    CPUCores = s.Server.cores,
                    CPUDescription = s.Server.description,
                    NetClockSpeed = (s.Server.cpuGHz * s.Server.cores).ToDecimalAmount(2),
                    CPUClockSpeed = s.Server.cpuGHz.ToDecimalAmount(2),
                    NumCpuThreads = GetCustomAttributeNum<long?>(s.Server.custom, "NumCpuThreads"),
                    MemoryKB = s.Server.physicalMemoryKB,
                    TotalLocalCapacity = Convert.ToInt64(Math.Round(s.Disk.Sum(su => su.blocks * su.blockSize) / Helpers.THREE_BYTES_LEVELS)),
                    FreeLocalCapacity = Convert.ToInt64(Math.Round(s.Disk.Sum(su => su.blocksFree * su.blockSize) / Helpers.THREE_BYTES_LEVELS)),
                    UsedLocalCapacity = Convert.ToInt64(Math.Round(s.Disk.Sum(su => su.blocks * su.blockSize) / Helpers.THREE_BYTES_LEVELS)) - Convert.ToInt64(Math.Round(s.Disk.Sum(su => su.blocksFree * su.blockSize) / Helpers.THREE_BYTES_LEVELS)),
                    GuestVMCount = s.Server.guestVMs.Count(),
                    NicCount = s.Server.nics.Count(),
                    NumHBAs = GetCustomAttributeNum<long?>(s.Server.custom, "NumHBAs"),
                    IP1 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "0").FirstOrDefault()?.value,
                    IP2 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "1").FirstOrDefault()?.value,
                    IP3 = s.Server.custom.Where(w => w.name == propertyNamePrefix + "2").FirstOrDefault()?.value,
                    ConfigStatus = HostConnectInfoOverallStatusHelper.ConvertHostConnectInfoOverallStatus(s.Server.custom.Where(w => w.name == "HostConnectInfoOverallStatus").FirstOrDefault()?.value).ToLower(),
                    BootTime = s.Server.custom.Where(w => w.name == "BootTime").FirstOrDefault() is CustomAttribute esxBootTime ? Helpers.ConvertDateTimeStringToString(esxBootTime.value, true) : null
                }).ToList());
            return new List<ExcelESXHostsTab>(esxHostList.Where(t => !string.IsNullOrEmpty(t.VCenter)).ToList());
        }

        /// <summary>
        /// Groups all disks by clusterId and keeps only groups of exactly one disk, so a disk
        /// counts as a server disk when no other disk shares its clusterId. GroupBy also groups
        /// null ids together, so two disks with a null clusterId both leave this tab. Rows follow
        /// the order in which each clusterId first appears.
        /// </summary>
        private async Task<bool> GenerateServerDiskTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                // The capacity fields use the same division and half-to-even rounding as the
                // server tabs, per disk. Convert.ToInt64 turns a missing DiskScsiLevel into 0 but
                // throws on non-numeric text. The dataCenter lookup needs a server whose name
                // equals the disk's machineName; without one, FirstOrDefault yields null, the
                // custom access throws and the whole tab is reported as failed.
                var DiskList = new List<ServerDiskTab>(parsedFile.disks.GroupBy(g => g.clusterId, g => g, (key, cluster) => new { Key = key, Cluster = cluster.ToList() }).Where(w => w.Cluster.Count() == 1).SelectMany(sm => sm.Cluster)
                .Select(s => new ServerDiskTab
                {
                    machineName = s.machineName,
                    deviceName = s.name,
                    capacityGB = Convert.ToInt64(Math.Round(s.blockSize * s.blocks / Helpers.THREE_BYTES_LEVELS)),
                    freeCapacityGB = Convert.ToInt64(Math.Round(s.blockSize * s.blocksFree / Helpers.THREE_BYTES_LEVELS)),
                    vendor = s.custom.Where(w => w.name == "DiskVendor").FirstOrDefault()?.value,
                    model = s.custom.Where(w => w.name == "DiskModel").FirstOrDefault()?.value,
                    lunType = s.custom.Where(w => w.name == "DiskLunType").FirstOrDefault()?.value,
                    SCSIlevel = Convert.ToInt64(s.custom.Where(w => w.name == "DiskScsiLevel").FirstOrDefault()?.value),
                    vStorageSupport = s.custom.Where(w => w.name == "EvtetoDiskvStorageSupport").FirstOrDefault()?.value,
                    dataCenter = parsedFile.servers.Where(w => w.name == s.machineName).FirstOrDefault().custom.Where(w => w.name == "datacenter").FirstOrDefault()?.value
                }).ToList());

                await ExcelHelper.InsertWorksheet(workbookPart, DiskList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Server Disks Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// The complement of the Server Disks tab: only groups with two or more disks sharing a
        /// clusterId are kept, and every disk in such a group gets its own row, so a clusterId
        /// shared by three disks yields three rows. The row projection matches the Server Disks tab
        /// field for field, including the need for each machineName to match a server.
        /// </summary>
        private async Task<bool> GenerateCusterDiskTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var DiskList = new List<ClusterDiskTab>(parsedFile.disks.GroupBy(g => g.clusterId, g => g, (key, cluster) => new { Key = key, Cluster = cluster.ToList() }).Where(w => w.Cluster.Count() > 1).SelectMany(sm => sm.Cluster)
                .Select(s => new ClusterDiskTab
                {
                    machineName = s.machineName,
                    deviceName = s.name,
                    capacityGB = Convert.ToInt64(Math.Round(s.blockSize * s.blocks / Helpers.THREE_BYTES_LEVELS)),
                    freeCapacityGB = Convert.ToInt64(Math.Round(s.blockSize * s.blocksFree / Helpers.THREE_BYTES_LEVELS)),
                    vendor = s.custom.Where(w => w.name == "DiskVendor").FirstOrDefault()?.value,
                    model = s.custom.Where(w => w.name == "DiskModel").FirstOrDefault()?.value,
                    lunType = s.custom.Where(w => w.name == "DiskLunType").FirstOrDefault()?.value,
                    SCSIlevel = Convert.ToInt64(s.custom.Where(w => w.name == "DiskScsiLevel").FirstOrDefault()?.value),
                    vStorageSupport = s.custom.Where(w => w.name == "EvtetoDiskvStorageSupport").FirstOrDefault()?.value,
                    dataCenter = parsedFile.servers.Where(w => w.name == s.machineName).FirstOrDefault().custom.Where(w => w.name == "datacenter").FirstOrDefault()?.value
                }).ToList());

                await ExcelHelper.InsertWorksheet(workbookPart, DiskList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Cluster Disks Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Produces one row per guest VM across every server, hosts and non-hosts alike, with the
        /// owning server supplying the data center, cluster and hypervisor name.
        /// </summary>
        private async Task<bool> GenerateVmTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                // isRunning is the bool's text upper-cased, TRUE or FALSE, since GetRunningState
                // gets an empty state. Guest disk values fall back to the virtual disk values when
                // the guest reports 0. Occupancy is 100% when guestDiskUsedMB is 0, else
                // guestDiskUsedMB / diskUsedMB * 100 rounded to two places; 300 and 400 give 75%.
                // Uuid and InstanceUuid fall back to the vm.-prefixed attribute when the plain one
                // is null or empty. isTemplate is false when IsTemplate is missing, and unsharedMB
                // is 0 when UnsharedMB is missing.
                var vmList = new List<VMTab>(parsedFile.servers.SelectMany(s => s.guestVMs.Select(g => new VMTab()
                    {
                        guestVmName = g.name,
                        guestHostname = g.hostname,
                        isRunning = this.GetRunningState(string.Empty, g.isRunning).ToUpper(),
                        PowerState = this.GetPowerState(g.custom.Where(w => w.name == "VirtualMachinePowerState").FirstOrDefault()?.value),
                        guestVmOs = g.os,
                        Disks = this.GetCustomAttributeNum<long?>(g.custom, "NumVirtualDisks"),
                        NICs = this.GetCustomAttributeNum<long?>(g.custom, "NumNICs"),
                        virtualCpu = g.vcpus,
                        provisionedMemoryB = g.memory,
                        usedMemoryB = g.memoryUsed,
                        consumedMemoryB = g.consumedUsedMemory,
                        guestVmDiskCapacityMB = g.guestDiskSizeMB == 0 ? g.diskSizeMB : g.guestDiskSizeMB,
                        guestVmDiskUsedMB = g.guestDiskUsedMB == 0 ? g.diskUsedMB : g.guestDiskUsedMB,
                        virtualDiskSizeMB = g.diskSizeMB,
                        virtualDiskUsedMB = g.diskUsedMB,
                        guestVmOccupancyPercent = g.guestDiskUsedMB == 0 ? "100%" : Math.Round((double)g.guestDiskUsedMB / g.diskUsedMB * 100, 2) + "%",
                        evteToToolsVersion = g.evtetoTools,
                        connectionState = g.custom.Where(w => w.name == "VirtualMachineConnectionState").FirstOrDefault()?.value,
                        isTemplate = Convert.ToBoolean(g.custom.Where(w => w.name == "IsTemplate").FirstOrDefault()?.value),
                        unsharedMB = GetCustomAttributeNum<long?>(g.custom, "UnsharedMB").GetValueOrDefault(),
                        dataCenter = s.custom.Where(w => w.name == "datacenter").FirstOrDefault()?.value,
                        cluster = s.clusterName,
                        Uuid = string.IsNullOrEmpty(GetCustomAttribute(g.custom, "Uuid")) ? GetCustomAttribute(g.custom, "vm.Uuid") : GetCustomAttribute(g.custom, "Uuid"),
                        InstanceUuid = string.IsNullOrEmpty(GetCustomAttribute(g.custom, "InstanceUuid")) ? GetCustomAttribute(g.custom, "vm.InstanceUuid") : GetCustomAttribute(g.custom, "InstanceUuid"),
                        hypervisor = s.name,
                        Ip1 = g.custom.Where(w => w.name == "Ip-0").FirstOrDefault()?.value,
                        Ip2 = g.custom.Where(w => w.name == "Ip-1").FirstOrDefault()?.value,
                        Ip3 = g.custom.Where(w => w.name == "Ip-2").FirstOrDefault()?.value,
                        Ip4 = g.custom.Where(w => w.name == "Ip-3").FirstOrDefault()?.value,

                        BootTime = g.custom.Where(w => w.name == "BootTime").FirstOrDefault() is CustomAttribute vmBootTime ? Helpers.ConvertDateTimeStringToString(vmBootTime.value, true) : null,
                    }).ToList()));

                await ExcelHelper.InsertWorksheet(workbookPart, vmList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the VMs Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Produces one row per custom attribute whose name starts with vm-custom-, for every guest
        /// VM on every server. The prefix is cut off, so vm-custom-Owner becomes Owner. VMs without
        /// such attributes add no rows, and the per-VM lists are flattened in server and VM order.
        /// </summary>
        private async Task<bool> GenerateCustomAttributeTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var prefix = "vm-custom-";
                var customAttributeMergedList = parsedFile.servers.SelectMany(sm => sm.guestVMs).Where(w => w.custom.Where(v => v.name.StartsWith(prefix)).Count() > 0).Select(s => new {Name = s.name, Attributes = s.custom.Where(w => w.name.StartsWith(prefix)).ToList()}).Select(s => s.Attributes.Select(a => new CustomAttributeTab
                {
                    guestVmName = s.Name,
                    customAttribute = a.name.Substring(prefix.Length),
                    customContent = a.value
                }).ToList());

                var customAttributeList = new List<CustomAttributeTab>(customAttributeMergedList.SelectMany(sm => sm));

                await ExcelHelper.InsertWorksheet(workbookPart, customAttributeList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Custom Attribute Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Produces one row per installed application per server, for all servers, pairing the
        /// application name with the server's name and operating system.
        /// </summary>
        private async Task<bool> GenerateInstalledAppTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var InstalledAppList = new List<InstalledAppTab>(parsedFile.servers.SelectMany(s => s.installedApps.Select(g => new InstalledAppTab
                {
                    ServerName = s.name,
                    AppName = g.name,
                    ServerOS = s.operatingSystem
                }).ToList()));

                await ExcelHelper.InsertWorksheet(workbookPart, InstalledAppList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the VMs Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Reads the first attribute named key, parses it as a long and converts it to T. A missing
        /// key gives 0 for int and default(T) otherwise, which is null for long? and 0 for long. A
        /// present but unparsable or null value gives null for a nullable T and 0 otherwise. For
        /// example, 42 gives 42 as int or long?, while abc gives 0 as int and null as long?. A
        /// value beyond the int range, requested as int, makes Convert.ChangeType throw
        /// OverflowException.
        /// </summary>
        private T GetCustomAttributeNum<T>(List<CustomAttribute> customAttribute, string key)
        {
            bool isT_Nullable = Nullable.GetUnderlyingType(typeof(T)) != null;
            var searchedCustomAttribute = customAttribute.Where(w => w.name == key);
            if (searchedCustomAttribute.Count() == 0)
            {
                if (typeof(T) == typeof(int))
                {
                    return (T)(object)0;
                }

                return default(T);
            }

            if (long.TryParse(searchedCustomAttribute.FirstOrDefault()?.value, out long results))
            {
                if (isT_Nullable)
                {
                    // Convert.ChangeType cannot target a Nullable type, so the conversion goes to
                    // the underlying type and the boxed result is then unboxed into T.
                    return (T)Convert.ChangeType(results, Nullable.GetUnderlyingType(typeof(T)));
                }

                return (T)Convert.ChangeType(results, typeof(T));
            }

            return isT_Nullable ? default(T) : (T)Convert.ChangeType(0, typeof(T));
        }

        /// <summary>
        /// Returns the first attribute named key parsed as a decimal with the current culture, or
        /// null when the key is missing or its text does not parse.
        /// </summary>
        private decimal? GetCustomAttributeDecimal(List<CustomAttribute> customAttribute, string key)
        {
            var searchedCustomAttribute = customAttribute.Where(w => w.name == key);
            if (searchedCustomAttribute.Count() == 0)
            {
                return null;
            }

            if (decimal.TryParse(searchedCustomAttribute.FirstOrDefault()?.value, out decimal results))
            {
                return results;
            }

            return null;
        }

        /// <summary>
        /// Returns the value of the first attribute named key, or null when none matches. A
        /// matching attribute may itself carry a null or empty value, which callers treat like a
        /// missing one wherever they test with IsNullOrEmpty.
        /// </summary>
        private string GetCustomAttribute(List<CustomAttribute> customAttribute, string key)
        {
            var searchedCustomAttribute = customAttribute.Where(w => w.name == key);
            if (searchedCustomAttribute.Count() == 0)
            {
                return null;
            }

            return searchedCustomAttribute.FirstOrDefault()?.value;
        }

        /// <summary>
        /// Counts attributes whose name begins with key, so with key
        /// storage-device-disk-display-name- the attributes ending in -0 and -1 give 2. Callers use
        /// the count as the exclusive upper bound of a 0-based index, which lines up only when the
        /// suffixes run from 0 to n-1 without gaps.
        /// </summary>
        private int GetCustomAttributeCount(List<CustomAttribute> customAttribute, string key)
        {
            var searchedCustomAttribute = customAttribute.Where(w => w.name.StartsWith(key));
            if (searchedCustomAttribute != null)
            {
                return searchedCustomAttribute.Count();
            }

            return 0;
        }

        /// <summary>
        /// With an empty or null state the answer is the bool as text, True or False; otherwise the
        /// state string is converted for display and isRunning is ignored. The only caller shown
        /// passes string.Empty.
        /// </summary>
        private string GetRunningState(string evteToState, bool isRunning)
        {
            if (string.IsNullOrEmpty(evteToState))
            {
                return isRunning.ToString();
            }

            return VirtualMachinePowerStatesHelper.ConvertVmPowerStatusToDisplayString(evteToState);
        }

        /// <summary>
        /// Maps a missing or empty power state to an empty cell instead of passing it to the
        /// converter.
        /// </summary>
        private string GetPowerState(string vmPowerState)
        {
            if (string.IsNullOrEmpty(vmPowerState))
            {
                return string.Empty;
            }

            return VirtualMachinePowerStatesHelper.ConvertVmPowerStatusToDisplayString(vmPowerState);
        }

        /// <summary>
        /// Builds the second workbook from the same parsed data. The tab generators' boolean
        /// results are ignored, so a failed tab is traced and the workbook is still completed and
        /// saved. The ESX host, host device, host disk and host NIC tabs keep only servers with a
        /// vCenter attribute. The VM, VM disk and EvteTo custom attribute tabs keep only servers
        /// whose protocol is vcenter.
        /// </summary>
        private async Task GeneratePerformanceExcel(string filename, InventoryInfo parsedFile, bool generateApplicationTab)
        {
            // With the phase 2 toggle on, the EvteTo custom attribute tab is left out whenever
            // anonymization is enabled. With the toggle off, the tab is always written.
            bool phase2Toggle = AppRunner.IsFeatureToggleEnabled("03-16_LO-16316_GUEST_VM_PERF_EXCEL_PHASE_2");
            // Both toggles are read once, before the document is created, so the set of tabs is
            // fixed for the whole workbook.
            bool hostDisksAndNicsTabsToggled = AppRunner.IsFeatureToggleEnabled("4-21_16780_INVENTORYXLSX_HOSTDISKSNICSTAB");
            using (var spreadSheet = SpreadsheetDocument.Create(filename, SpreadsheetDocumentType.Workbook))
            {
                var sharedStringDictionary = new Dictionary<string, int>();
                var workbookPart = spreadSheet.AddWorkbookPart();
                ExcelHelper.GenerateWorkbookPart(workbookPart);

                await GenerateDetailsTab(workbookPart, sharedStringDictionary);
                await GenerateESXHostsTab(parsedFile, workbookPart, sharedStringDictionary);
                await GenerateHostDevicesTab(parsedFile, workbookPart, sharedStringDictionary);
                await GenerateVmEvteToTab(parsedFile, workbookPart, sharedStringDictionary);

                await GenerateVmEvteToDisksTab(parsedFile, workbookPart, sharedStringDictionary);

                if (phase2Toggle)
                {
                    if (!AppRunner.IsAnonymizeEnabled())
                    {
                        await GenerateEvteToCustomAttributeTab(parsedFile, workbookPart, sharedStringDictionary);
                    }
                }
                else
                {
                    await GenerateEvteToCustomAttributeTab(parsedFile, workbookPart, sharedStringDictionary);
                }

                // Same CaptureApplications flag as the inventory workbook, but the tab here lists
                // only applications on VM hosts.
                if (generateApplicationTab) 
                {
                    await GenerateInstalledEvteToAppTab(parsedFile, workbookPart, sharedStringDictionary);
                }

                // The Host Disks and Host NICs tabs are added together, after all other tabs, and
                // only when this toggle is on.
                if (hostDisksAndNicsTabsToggled)
                {
                    await GenerateHostDisksTab(parsedFile, workbookPart, sharedStringDictionary);
                    await GenerateHostNICsTab(parsedFile, workbookPart, sharedStringDictionary);
                }

                // Added after the last tab so every string any tab registered is included before
                // the workbook is saved.
                SharedStringTablePart shareStringPart = workbookPart.AddNewPart<SharedStringTablePart>();
                ExcelHelper.GenerateSharedStrings(shareStringPart, sharedStringDictionary);
                workbookPart.Workbook.Save();
            }
        }

        /// <summary>
        /// Writes a fixed list of project facts, where the first two rows have a name and no
        /// detail. It is the only tab inserted with false as the last InsertWorksheet argument, and
        /// both workbooks call it before any other tab.
        /// </summary>
        private async Task<bool> GenerateDetailsTab(WorkbookPart workbookPart, Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                // The creation date comes from the local clock when the workbook is generated;
                // quoting the slashes keeps them literal, so the separator is / under any culture.
                // The owner is first and last name joined by a space, with string.Join treating a
                // null part as empty.
                var DetailList = new List<ProjectDetails>() {
                        new ProjectDetails() { Name = "GartaTro" },
                        new ProjectDetails() { Name = "Inventory Mode" },
                        new ProjectDetails() { Name = "Project Name", Detail = "N/A" },
                        new ProjectDetails() { Name = "Project Creation Date", Detail = DateTime.Now.ToString("dd'/'MM'/'yyyy HH:mm") },
                        new ProjectDetails() { Name = "Owner", Detail = string.Join(" ", new string[]{ SeltaRio.Helper.MetaFileHelper.OwnerFirstName, SeltaRio.Helper.MetaFileHelper.OwnerLastName }) },
                        new ProjectDetails() { Name = "Collector Build version", Detail = SeltaRio.Helper.MetaFileHelper.VersionNumber }
                    }.ToList();

                await ExcelHelper.InsertWorksheet(workbookPart, DetailList, sharedStringDictionary, false);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Custom Attribute Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Same as the Custom Attribute tab of the inventory workbook, except only guest VMs of
        /// servers whose protocol is exactly vcenter are read; the comparison is case-sensitive.
        /// </summary>
        private async Task<bool> GenerateEvteToCustomAttributeTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var prefix = "vm-custom-";
                var customAttributeMergedList = parsedFile.servers.Where(t => t.protocol == "vcenter").SelectMany(sm => sm.guestVMs).Where(w => w.custom.Where(v => v.name.StartsWith(prefix)).Count() > 0).Select(s => new { Name = s.name, Attributes = s.custom.Where(w => w.name.StartsWith(prefix)).ToList() }).Select(s => s.Attributes.Select(a => new CustomAttributeTab
                {
                    guestVmName = s.Name,
                    customAttribute = a.name.Substring(prefix.Length),
                    customContent = a.value
                }).ToList());

                var customAttributeList = new List<CustomAttributeTab>(customAttributeMergedList.SelectMany(sm => sm));

                await ExcelHelper.InsertWorksheet(workbookPart, customAttributeList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Custom Attribute Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Produces one row per guest VM on servers whose protocol is vcenter, with the host's data
        /// center, vCenter, cluster and name attached. Memory is written twice, as the raw values
        /// and as ConvertLongToMB results.
        /// </summary>
        private async Task<bool> GenerateVmEvteToTab(
                    InventoryInfo parsedFile,
                    WorkbookPart workbookPart,
                    Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                // Read once for the whole tab; when it is off, ImageBackup stays empty for every
                // VM.
                bool dpsToggle = AppRunner.IsFeatureToggleEnabled("02-20_LO-11012_GUESTVMPERF_DPS");

                var vms = parsedFile.servers.Select(s =>
                    new
                    {
                        Server = s,
                        VMs = s.guestVMs
                    });

                var vmList = new List<GuestVMTab> {};

                foreach (var servervm in vms.Where(t => t.Server.protocol == "vcenter"))
                {
                    foreach (var g in servervm.VMs)
                    {
                        string imageBackupVal = "";

                        if (dpsToggle)
                        {
                            string prefix = "vm-custom-";
                            // Yes when the VM has at least one vm-custom- attribute, Not Found
                            // otherwise, using the same prefix that the custom attribute tab
                            // lists.
                            imageBackupVal = g.custom.Any(t => t.name.StartsWith(prefix)) ? "Yes" : "Not Found";
                        }

                        // VirtualDiskCount and NicCount use the int form of GetCustomAttributeNum,
                        // so a missing or unparsable count shows 0 rather than an empty cell.
                        // DateProvisioned becomes an empty string when CreateDate is missing or
                        // its conversion yields null. BootTime passes the raw lookup, null when
                        // the attribute is absent, straight to the converter. IsTemplate shows
                        // TRUE or FALSE, FALSE when missing.
                        vmList.Add(new GuestVMTab()
                        {
                            MobID = GetCustomAttribute(g.custom, "MOR"),
                            Name = g.name,
                            Hostname = g.hostname,
                            IsRunning = g.isRunning.ToString().ToUpper(),
                            PowerState = GetCustomAttribute(g.custom, "VirtualMachinePowerState"),
                            OS = g.os,
                            VirtualDiskCount = GetCustomAttributeNum<int>(g.custom, "NumVirtualDisks"),
                            NicCount = GetCustomAttributeNum<int>(g.custom, "NumNICs"),
                            CPUCount = (int)g.vcpus,
                            MemoryMB = g.memory.ConvertLongToMB(),
                            MemoryUsedMB = g.memoryUsed.ConvertLongToMB(),
                            ConsumedMemMB = g.consumedUsedMemory.ConvertLongToMB(),
                            MemoryProvisionedBytes = g.memory,
                            MemoryUsedBytes = g.memoryUsed,
                            ConsumedMemBytes = g.consumedUsedMemory,
                            GuestDiskCapMB = g.guestDiskSizeMB == 0 ? g.diskSizeMB : g.guestDiskSizeMB,
                            GuestDiskUsedMB = g.guestDiskUsedMB == 0 ? g.diskUsedMB : g.guestDiskUsedMB,
                            DiskSizeMB = g.diskSizeMB,
                            DiskUsedMB = g.diskUsedMB,
                            VMWwareTools = g.evtetoTools,
                            ConnectionState = GetCustomAttribute(g.custom, "VirtualMachineConnectionState"),
                            IsTemplate = Convert.ToBoolean(GetCustomAttribute(g.custom, "IsTemplate")).ToString().ToUpper(),
                            UnSharedCapMB = GetCustomAttributeNum<long>(g.custom, "UnsharedMB"),
                            DataCenter = GetCustomAttribute(servervm.Server.custom, "datacenter"),
                            vCenter = GetCustomAttribute(servervm.Server.custom, "vCenter"),
                            Cluster = servervm.Server.clusterName,
                            Host = servervm.Server.name,
                            NicIpAddress1 = GetCustomAttribute(g.custom, "Ip-0"),
                            NicIpAddress2 = GetCustomAttribute(g.custom, "Ip-1"),
                            NicIpAddress3 = GetCustomAttribute(g.custom, "Ip-2"),
                            NicIpAddress4 = GetCustomAttribute(g.custom, "Ip-3"),
                            BootTime = Helpers.ConvertDateTimeStringToString(GetCustomAttribute(g.custom, "BootTime"), true),
                            DateProvisioned = (GetCustomAttribute(g.custom, "CreateDate") is string createDate ? Helpers.ConvertDateTimeStringToString(createDate, true) : null) ?? "",
                            DataStore = GetCustomAttribute(g.custom, "Datastore-0"),
                            InstanceUUID = GetCustomAttribute(g.custom, "InstanceUuid"),
                            Uuid = GetCustomAttribute(g.custom, "Uuid"),
                            ImageBackup = imageBackupVal
                    });
                    }
                }

                await ExcelHelper.InsertWorksheet(workbookPart, vmList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the VMs Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Reads DiskCount from the VM's attributes and builds one entry per index from DiskPath-i,
        /// Capacity-i and FreeSpace-i; for DiskCount 2 it reads indexes 0 and 1. A missing or
        /// unparsable DiskCount gives 0 and an empty list, and a missing capacity or free value
        /// reads as 0.
        /// </summary>
        private List<GuestVMDiskInfo> GetDisksForGuestVM(GuestVMs vm)
        {
            List<GuestVMDiskInfo> vmDisks = new List<GuestVMDiskInfo>();
            int diskCount = GetCustomAttributeNum<int>(vm.custom, "DiskCount");
            for (int i = 0; i < diskCount; i++)
            {
                vmDisks.Add(new GuestVMDiskInfo()
                {
                    DiskPath = GetCustomAttribute(vm.custom, $"DiskPath-{i}"),
                    Capacity = GetCustomAttributeNum<long>(vm.custom, $"Capacity-{i}"),
                    FreeSpace = GetCustomAttributeNum<long>(vm.custom, $"FreeSpace-{i}"),
                }); 
            }
            return vmDisks;
        }

        /// <summary>
        /// Produces one row per disk per guest VM, limited to servers with protocol vcenter. Sizes
        /// go through ConvertBytesToMB, and used space is capacity minus free, converted after
        /// subtracting. For example, a capacity of 10,737,418,240 bytes and free space of
        /// 5,368,709,120 give 10240, 5120 and 5120 MB. VMs whose DiskCount is 0 add no rows.
        /// </summary>
        private async Task<bool> GenerateVmEvteToDisksTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var vms = parsedFile.servers.Select(s =>
                    new
                    {
                        Server = s,
                        VMs = s.guestVMs
                    });

                var vmList = new List<GuestVMDisksTab>();

                // filter our where vm.evtetoTools.Length is greater than 0, this is our indicator that the vm is online and available.
                // only online vms can gather disk information
                foreach (var servervm in vms.Where(t => t.Server.protocol == "vcenter"))
                {
                    // The ?. operator makes a null evtetoTools fail the check, so such VMs are
                    // skipped along with those whose value is empty.
                    foreach (var g in servervm.VMs.Where(v => v.evtetoTools?.Length > 0 ))
                    {
                        // These lookups depend only on the VM and its host, so they run once per
                        // VM rather than once per disk row.
                        var guestVMMOR = GetCustomAttribute(g.custom, "MOR");
                        var powerState = GetCustomAttribute(g.custom, "VirtualMachinePowerState");
                        var instanceUUid = GetCustomAttribute(g.custom, "InstanceUuid");
                        var dataCenter = GetCustomAttribute(servervm.Server.custom, "datacenter");
                        var vCenter = GetCustomAttribute(servervm.Server.custom, "vCenter");
                        var guestVMDisks = GetDisksForGuestVM(g);
                        foreach (var disk in guestVMDisks)
                        {
                            vmList.Add(new GuestVMDisksTab()
                            {
                                MobID = guestVMMOR,
                                Name = g.name,
                                Hostname = g.hostname,
                                IsRunning = g.isRunning.ToString().ToUpper(),
                                PowerState = powerState,
                                InstanceUUID = instanceUUid,
                                DiskPath = disk.DiskPath,
                                CapacityMB = ConvertBytesToMB(disk.Capacity),
                                FreeMB = ConvertBytesToMB(disk.FreeSpace),
                                UsedMB = ConvertBytesToMB(disk.Capacity - disk.FreeSpace),
                                DataCenter = dataCenter,
                                vCenter = vCenter,
                                Cluster = servervm.Server.clusterName,
                                Host = servervm.Server.name,
                                OS = g.os
                            });
                        }
                    }
                }

                // Rows are sorted by VM name, then by disk path, with the default string comparer,
                // so each VM's disks appear together in path order.
                vmList = vmList.OrderBy(vm => vm.Name).ThenBy(d => d.DiskPath).ToList();

                await ExcelHelper.InsertWorksheet(workbookPart, vmList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the VM Disks Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Lists every disk, local or cluster; grouping by clusterId makes disks sharing an id
        /// adjacent, in order of each id's first appearance. DeviceType reads Local when
        /// isClusterDevice is false and Cluster otherwise. As in the disk tabs, each disk's
        /// machineName must match a server or the tab fails. Rows whose host has no vCenter
        /// attribute are dropped afterwards. GuestVMCount comes from the disk's NumVMs attribute, 0
        /// when missing.
        /// </summary>
        private async Task<bool> GenerateHostDevicesTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var DiskList = new List<HostDevicesTab>(parsedFile.disks.GroupBy(g => g.clusterId, g => g, (key, cluster) => new { Key = key, Cluster = cluster.ToList() }).SelectMany(sm => sm.Cluster)
                                .Select(s => new HostDevicesTab()
                                {
                                    Name = s.machineName,
                                    DeviceName = s.name,
                                    DeviceType = s.isClusterDevice == false ? "Local" : "Cluster",
                                    TotalLocalCapacity = Convert.ToInt64(Math.Round(s.blockSize * s.blocks / Helpers.THREE_BYTES_LEVELS)),
                                    FreeLocalCapacity = Convert.ToInt64(Math.Round(s.blockSize * s.blocksFree / Helpers.THREE_BYTES_LEVELS)),
                                    UsedLocalCapacity = Convert.ToInt64(Math.Round(s.blockSize * s.blocks / Helpers.THREE_BYTES_LEVELS)) - Convert.ToInt64(Math.Round(s.blockSize * s.blocksFree / Helpers.THREE_BYTES_LEVELS)),
                                    Vendor = s.custom.Where(w => w.name == "DiskVendor").FirstOrDefault()?.value,
                                    Model = s.custom.Where(w => w.name == "DiskModel").FirstOrDefault()?.value,
                                    LunType = s.custom.Where(w => w.name == "DiskLunType").FirstOrDefault()?.value,
                                    ScsiLevel = Convert.ToInt64(s.custom.Where(w => w.name == "DiskScsiLevel").FirstOrDefault()?.value),
                                    VStorageSupport = s.custom.Where(w => w.name == "EvtetoDiskvStorageSupport").FirstOrDefault()?.value,
                                    DataCenter = parsedFile.servers.Where(w => w.name == s.machineName).FirstOrDefault().custom.Where(w => w.name == "datacenter").FirstOrDefault()?.value,
                                    VCenter = parsedFile.servers.Where(w => w.name == s.machineName).FirstOrDefault().custom.Where(w => w.name == "vCenter").FirstOrDefault()?.value,
                                    GuestVMCount = Convert.ToInt64(s.custom.Where(w => w.name == "NumVMs").FirstOrDefault()?.value),
                                }).ToList());

                var removedHostWithoutVCenter = new List<HostDevicesTab>(DiskList.Where(t => !string.IsNullOrEmpty(t.VCenter)).ToList());

                await ExcelHelper.InsertWorksheet(workbookPart, removedHostWithoutVCenter, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Host Devices Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Like the Installed Application tab, but only servers with hostsVMs true contribute rows.
        /// </summary>
        private async Task<bool> GenerateInstalledEvteToAppTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var InstalledAppList = new List<InstalledAppTab>(parsedFile.servers.Where(w => w.hostsVMs == true).SelectMany(s => s.installedApps.Select(g => new InstalledAppTab
                {
                    ServerName = s.name,
                    AppName = g.name,
                    ServerOS = s.operatingSystem
                }).ToList()));

                if (InstalledAppList.Any())
                {
                    // Only applications on hosts whose OS text contains "evteto" or "esxi" are
                    // kept; the match is case-insensitive.
                    InstalledAppList = new List<InstalledAppTab>(InstalledAppList.Where(x => x.ServerOS.IndexOf("evteto", StringComparison.OrdinalIgnoreCase) >= 0
                                            || x.ServerOS.IndexOf("esxi", StringComparison.OrdinalIgnoreCase) >= 0));
                }

                await ExcelHelper.InsertWorksheet(workbookPart, InstalledAppList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the VMs Tab", ex);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Produces one row per storage disk recorded in a host's custom attributes, for servers
        /// with a non-empty vCenter attribute. The disk count comes from the display-name
        /// attributes, and each index i reads the capacity, name, model, vendor and SSD flag
        /// attributes ending in -i.
        /// </summary>
        private async Task<bool> GenerateHostDisksTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var disksList = new List<HostDisksTab>(); ;
                foreach (var server in parsedFile.servers)
                {
                    if (string.IsNullOrEmpty(server.custom.FirstOrDefault(customAttr => customAttr.name == "vCenter")?.value))
                    {
                        continue;
                    }
                    int diskCount = GetCustomAttributeCount(server.custom, "storage-device-disk-display-name-");
                    for (int i = 0; i < diskCount; i++)
                    {
                        // The SSD flag maps 1 to TRUE and 0 to FALSE; any other value or a missing
                        // attribute leaves the cell empty.
                        string diskIsSsd = GetCustomAttribute(server.custom, $"storage-device-disk-is-ssd-{i}");
                        // Capacity is read as bytes and shown in MB, so 1,000,204,886,016 bytes
                        // gives 953870 after rounding; a missing capacity shows 0.
                        var diskForServer = new HostDisksTab()
                        {
                            Cluster = server.clusterName,
                            Host = server.name,
                            DiskCapacityMB = ConvertBytesToMB(GetCustomAttributeNum<long>(server.custom, $"storage-device-disk-capacity-bytes-{i}")),
                            DiskName = GetCustomAttribute(server.custom, $"storage-device-disk-display-name-{i}"),
                            DiskModel = GetCustomAttribute(server.custom, $"storage-device-disk-model-{i}"),
                            DiskVendor = GetCustomAttribute(server.custom, $"storage-device-disk-vendor-{i}"),
                            IsSSD = diskIsSsd == "1" ? "TRUE" : (diskIsSsd == "0" ? "FALSE" : "")
                        };
                        disksList.Add(diskForServer);
                    }
                }
                await ExcelHelper.InsertWorksheet(workbookPart, disksList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Host Disks tab", ex);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Produces one row per adapter in the nics list of each server with a non-empty vCenter
        /// attribute. Speed goes through ConvertBitsToMegabits, so 10,000,000,000 gives 10000, and
        /// the device and vendor names come from the adapter's own attributes.
        /// </summary>
        private async Task<bool> GenerateHostNICsTab(
            InventoryInfo parsedFile,
            WorkbookPart workbookPart,
            Dictionary<string, int> sharedStringDictionary)
        {
            try
            {
                var nicsList = new List<HostNICsTab>();
                foreach (var server in parsedFile.servers)
                {
                    if (string.IsNullOrEmpty(server.custom.FirstOrDefault(customAttr => customAttr.name == "vCenter")?.value))
                    {
                        continue;
                    }
                    foreach (var nic in server.nics)
                    {
                        var nicForServer = new HostNICsTab()
                        {
                            Cluster = server.clusterName,
                            Host = server.name,
                            PnicName = nic.displayName,
                            PnicSpeedMb = ConvertBitsToMegabits(nic.speed),
                            PnicDeviceName = GetCustomAttribute(nic.custom, "device-name"),
                            PnicVendor = GetCustomAttribute(nic.custom, "vendor-name")
                        };
                        nicsList.Add(nicForServer);
                    }
                }
                await ExcelHelper.InsertWorksheet(workbookPart, nicsList, sharedStringDictionary, true);
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("An error has occured while generating the Host Network Adapters tab", ex);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Divides by 1000, so 2400 gives 2.4; null gives 0.
        /// </summary>
        private double ConvertGigaHertz(double? value)
        {
            if (value.HasValue)
            {
                // value should be in MHz
                return ((double)value / 1000);
            }
            return 0;
        }

        /// <summary>
        /// Divides by 1024 twice in double arithmetic, then rounds halves to even: 2,621,440 bytes
        /// is 2.5 and becomes 2, while 3,670,016 is 3.5 and becomes 4. Negative input, such as free
        /// space above capacity, yields a negative result.
        /// </summary>
        private long ConvertBytesToMB(long value)
        {
            return (long)(Math.Round((double)value / 1024 / 1024));
        }

        /// <summary>
        /// Uses decimal steps of 1000, not 1024; with half-to-even rounding both 1,500,000 and
        /// 2,500,000 become 2.
        /// </summary>
        private long ConvertBitsToMegabits(long value)
        {
            return (long)(Math.Round((double)value / 1000 / 1000));
        }
    }
}
