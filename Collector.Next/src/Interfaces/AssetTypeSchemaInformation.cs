/*
 * Describes an asset type's contract as .NET types: its configuration and information classes,
 * each gather type's options class, and each query type's options and result classes.
 */
using System;
using System.Collections.Generic;

namespace Collector.Next.Interfaces
{
	public interface IAssetTypeSchema
	{
		Type ConfigClass { get; }
		IEnumerable<IAssetTypeGatherSchema> GatherTypes { get; }
		IEnumerable<IAssetTypeQuerySchema> QueryTypes { get; }
		Type InformationClass { get; }
	}


	public interface IAssetTypeGatherSchema
	{
		String GatherType { get; }
		Type OptionsClass { get; }
	}

	public interface IAssetTypeQuerySchema
	{
		String QueryType { get; }
		Type OptionsClass { get; }
		Type ResultClass { get; }
	}

}
