/*
 * Plain mutable models for host details gathered over SSH. SshInformation holds identity, OS,
 * kernel and hardware strings, with nested CPU, memory, path and network objects. There is no
 * logic or validation, so any property stays null or zero until a caller sets it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Ssh.Models
{
	[ExcludeFromCodeCoverage]
	public class SshInformation
	{
		public string Host { get; set; }
		/// <summary>
		/// ushort limits the port to 0–65535.
		/// </summary>
		public ushort Port { get; set; }
		public string User { get; set; }
		public string HostName { get; set; }
		public string DomainName { get; set; }
		public string OperatingSystem { get; set; }
		public string KernelVersion { get; set; }
		public string KernelPlatform { get; set; }
		public string KernelInfo { get; set; }
		public string DistroName { get; set; }
		public string Manufacturer { get; set; }
		public string ProductName { get; set; }
		public string SerialNumber { get; set; }
		public string Uuid { get; set; }
		public string Family { get; set; }
		public string SkuNumber { get; set; }

		public string Shell { get; set; }

		public SshCpuInfo CpuInfo { get; set; }
		public SshMemoryInfo MemoryInfo { get; set; }
		public IEnumerable<PathsInformation> PathsAll { get; set; }
		public IEnumerable<PathsInformation> Paths { get; set; }
		public PathsInformation SysfsPath { get; set; }

		public SshNetworkInformation NetworkInformation { get; set; }
	}

	[ExcludeFromCodeCoverage]
	public class SshMemoryInfo
	{
		/// <summary>
		/// Both values are unsigned 64-bit, and this class does not fix their unit.
		/// </summary>
		public ulong TotalMemory { get; set; }
		public ulong FreeMemory { get; set; }
	}

	[ExcludeFromCodeCoverage]
	public class SshNetworkInformation
	{
		public List<SshNetworkInterface> NetworkInterfaces { get; set; }
		/// <summary>
		/// This is a flat list of addresses, kept apart from the IpAddress field of each interface.
		/// </summary>
		public List<string> IpAddresses { get; set; }
	}

	[ExcludeFromCodeCoverage]
	public class SshNetworkInterface
	{
		public string Interface { get; set; }
		/// <summary>
		/// Speed is kept as text, not parsed into a number.
		/// </summary>
		public string Speed { get; set; }
		public string IpAddress { get; set; }
	}
}
