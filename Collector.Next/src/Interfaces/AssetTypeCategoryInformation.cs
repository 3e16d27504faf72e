/*
 * Describes an asset-type category by id, display text and combinable flags, where Enabled means
 * no bits set.
 */
using System;

namespace Collector.Next.Interfaces
{
	public interface IAssetTypeCategoryInformation
	{
		String Id { get; }
		String DisplayName { get; }
		String DisplayDescription { get; }
		AssetTypeCategoryFlags Flags { get; }
	}

	[Flags]
	public enum AssetTypeCategoryFlags
	{
		Enabled = 0x00,
		Disabled = 0x01,
		Hidden = 0x02
	}
}
