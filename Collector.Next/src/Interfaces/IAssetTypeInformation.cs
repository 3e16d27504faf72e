/*
 * Read-only description of an asset type: identity, display text, category, accessibility flags,
 * contract schema and the session it belongs to.
 */
using Collector.Common.Interfaces;
using System;

namespace Collector.Next.Interfaces
{
	public interface IAssetTypeInformation : INextRuntimeObject
	{
		String Id { get; }
		String Name { get; }
		String Description { get; }
		IAssetTypeCategoryInformation TypeCategory { get; }
		AssetTypeAccessibility Accessibility { get; }
		IAssetTypeSchema ContractSchema { get; }
		ICollectorSessionInformation Session { get; }
	}
}
