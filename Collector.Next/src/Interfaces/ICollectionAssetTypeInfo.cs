using System;
using System.Collections.Generic;

namespace Collector.Next.Interfaces
{
	/// <summary>
	/// Asset type details paired with its target instances.
	/// </summary>
	public interface ICollectionAssetTypeInfo
	{
		String Category { get; }
		String Description { get; }
		String Name { get; }
		String Id { get; }
		String Uuid { get; }
		IList<ICollectionTargetInfo> TargetInstances { get; }
	}
}
