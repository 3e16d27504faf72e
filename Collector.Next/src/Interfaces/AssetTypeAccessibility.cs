using System;

namespace Collector.Next.Interfaces
{
	/// <summary>
	/// Bit flags; Enabled is zero, so it means no restriction rather than a set bit.
	/// </summary>
	[Flags]
	public enum AssetTypeAccessibility
	{
		/// <summary>
		/// Asset type is available for use.
		/// </summary>
		Enabled = 0x00,

		/// <summary>
		/// Asset type is disabled, connections will not be supported.
		/// </summary>
		Disabled = 0x01,
		
		/// <summary>
		/// Asset type is hidden, it may be used by other asset types but will be limited.
		/// </summary>
		Hidden = 0x02,
		
		/// <summary>
		/// Asset type is internal, it's use has been deemed internal and should not be used otherwise.
		/// </summary>
		Internal = 0x04,
	}
}
