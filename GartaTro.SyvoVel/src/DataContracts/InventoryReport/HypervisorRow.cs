/*
 * Describes one row of the "Hypervisors" spreadsheet, with the Sheet attribute naming the sheet
 * and each Column attribute giving a property its header text and whether the cell holds a string
 * or a number. The properties group into identity and location, CPU sizing and usage, memory,
 * local storage capacity, disk performance, and network and configuration details. Unlike the
 * cluster disk row, this row has no derived members: every value, used capacity included, is a
 * plain settable property, so whatever builds the row must fill each one.
 */
using System;
using System.Collections.Generic;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.SyvoVel.DataContracts.InventoryReport
{
    [Sheet("Hypervisors")]
    public class HypervisorRow
    {
        [Column("Server Name", DataType.String)]
        public string ServerName { get; set; }

        [Column("Datacenter", DataType.String)]
        public string Datacenter { get; set; }

        [Column("Cluster", DataType.String)]
        public string Cluster { get; set; }

        [Column("OS", DataType.String)]
        public string OperatingSystem { get; set; }

        [Column("Manufacturer", DataType.String)]
        public string Manufacturer { get; set; }

        [Column("Model", DataType.String)]
        public string Model { get; set; }

        [Column("CPU Sockets", DataType.Numeric)]
        public long Sockets { get; set; }

        [Column("CPU Cores", DataType.Numeric)]
        public long Cores { get; set; }

        [Column("CPU Description", DataType.String)]
        public string CpuDescription { get; set; }

        [Column("Net Clock Speed (GHz)", DataType.Numeric)]
        public double NetClockSpeed { get; set; }

        [Column("CPU Clock Speed (GHz)", DataType.Numeric)]
        public double CpuGhz { get; set; }

        /// <summary>
        /// Whole-number percentage, so a fractional peak must be rounded or truncated before it is
        /// stored here.
        /// </summary>
        [Column("Peak CPU Percentage", DataType.Numeric)]
        public int PeakCpuPercentage { get; set; }

        [Column("Total CPU Hours", DataType.Numeric)]
        public long TotalCpuHours { get; set; }

        [Column("Idle CPU Hours", DataType.Numeric)]
        public long IdleCpuHours { get; set; }

        [Column("CPU Threads", DataType.Numeric)]
        public double CpuThreads { get; set; }

        /// <summary>
        /// Memory and peak memory are in KiB, unlike the capacity columns below, which are in GiB.
        /// </summary>
        [Column("Memory(KiB)", DataType.Numeric)]
        public double Memory { get; set; }

        [Column("Peak Memory Usage(KiB)", DataType.Numeric)]
        public double PeakMemoryUsage { get; set; }

        [Column("Local Capacity (GiB)", DataType.Numeric)] // In GiB (as we use 1024 for K)
        public double LocalCapacityGib { get; set; }

        [Column("Free Capacity (GiB)", DataType.Numeric)] // In GiB (as we use 1024 for K)
        public double FreeCapacityGib { get; set; }

        /// <summary>
        /// Set separately from the local and free capacity values above, and nothing here keeps it
        /// equal to their difference; 900 local with 300 free gives 600 only if the code filling
        /// the row computes it.
        /// </summary>
        [Column("Used Capacity (GiB)", DataType.Numeric)] // In GiB (as we use 1024 for K)
        public double UsedCapacityGib { get; set; }

        /// <summary>
        /// The three IOPS values are whole numbers, while the latency, throughput and ratio figures
        /// below are doubles, except average read latency, which is also an int.
        /// </summary>
        [Column("Average IOPS", DataType.Numeric)]
        public int AverageIops { get; set; }

        [Column("95% IOPS", DataType.Numeric)]
        public int Percent95Iops { get; set; }

        [Column("Peak IOPS", DataType.Numeric)]
        public int PeakIops { get; set; }

        [Column("Avg.Read Latency", DataType.Numeric)]
        public int AvgReadLatency { get; set; }

        [Column("Avg. Write Latency", DataType.Numeric)]
        public double AvgWriteLatency { get; set; }

        [Column("Queue Depth", DataType.Numeric)]
        public double QueueDepth { get; set; }

        [Column("Peak Throughput MB/s", DataType.Numeric)]
        public double PeakThroughput { get; set; }

        [Column("Avg. Throughput MB/s", DataType.Numeric)]
        public double AvgThroughput { get; set; }

        [Column("Read/Write Ratio", DataType.Numeric)]
        public double ReadWriteRatio { get; set; }

        [Column("Guest VM Count", DataType.Numeric)]
        public int GuestVmCount { get; set; }

        [Column("Number of NICs", DataType.Numeric)]
        public int NumberOfNics { get; set; }

        [Column("Number of HBAs", DataType.Numeric)]
        public int NumberOfHbas { get; set; }

        /// <summary>
        /// The row has exactly two address columns, both stored as text.
        /// </summary>
        [Column("IP1", DataType.String)]
        public string Ip1 { get; set; }

        [Column("IP2", DataType.String)]
        public string Ip2 { get; set; }

        [Column("Config Status", DataType.String)]
        public string ConfigStatus { get; set; }

        [Column("Boot Time", DataType.String)]
        public DateTime BootTime { get; set; }

        [Column("Serial No.", DataType.String)]
        public string SerialNumber { get; set; }

    }
}
