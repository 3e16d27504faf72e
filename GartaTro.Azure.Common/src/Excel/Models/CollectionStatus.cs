/*
 * Defines a Collection Status worksheet row: a Region plus one text cell per resource category.
 * The nine category columns match, in the same order, the nine string-to-string dictionaries of
 * Status. A row can therefore hold one value from each dictionary for the same key.
 */
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using GartaTro.ExcelGeneration.Attributes;

namespace GartaTro.Azure.Common.Excel.Models 
{
	[Sheet("Collection Status", false, true)]
	public class CollectionStatus {
        /// <summary>
        /// Every column here, Region included, is declared as Text, so values go in as strings even
        /// when they read as numbers.
        /// </summary>
        [Column(name: "Region", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string Region { get; set; }
        [Column(name: "Azure VMs", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string AzureVMs { get; set; }
        [Column(name: "Azure Disks", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string AzureDisks { get; set; }
        [Column(name: "Load Balancers", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string LoadBalancers { get; set; }
        [Column(name: "Network Interfaces", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string NetworkInterfaces { get; set; }
        [Column(name: "Virtual Networks", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string VirtualNetworks { get; set; }
        [Column(name: "VM Scale Sets", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string VmScaleSets { get; set; }
        [Column(name: "Availability Sets", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string AvailabilitySets { get; set; }
        [Column(name: "Storage Accounts", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string StorageAccounts { get; set; }
        [Column(name: "Databases", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string Database { get; set; }
	}
}
