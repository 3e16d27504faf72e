/*
 * Describes the top of a collection's output as consumer, session, execution-context and
 * collection sections, each with instance ids, UUIDs and, where present, JSON configuration.
 * Collections holds a tree below this root: each asset type record holds target instances, and
 * each target holds item records. Those item records describe the individual gathered files with
 * their folders, names, sizes and attributes. A reader therefore walks from the run's own metadata
 * down to each file through ICollectionAssetTypeInfo.TargetInstances and then
 * ICollectionTargetInfo.Items.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Next.Interfaces
{
    /// <summary>
    /// The root element of the collection output
    /// </summary>
    public interface ICollectionInfo
    {
        #region Consumer Info
        /// <summary>
        /// The ID of the consumer type that is configured to process/handle the collector output
        /// </summary>
        string ConsumerTypeId { get; }
        /// <summary>
        /// The displayed name of the consumer type
        /// </summary>
        string ConsumerTypeName { get; }
        /// <summary>
        /// The displayed description of the consumer type
        /// </summary>
        string ConsumerTypeDescription { get; }
        /// <summary>
        /// The instance ID of the consumer (or output processor)
        /// </summary>
        string ConsumerInstanceId { get; }
        /// <summary>
        /// The Universally Unique Identifier of the consumer
        /// </summary>
        string ConsumerUuid { get; }
        /// <summary>
        /// The JSON configuration of the instance of the consumer
        /// </summary>
        JObject ConsumerInformation { get; }
        #endregion
        #region Session Info
        /// <summary>
        /// The ID of the collection session
        /// </summary>
        string SessionInstanceId { get; }
        /// <summary>
        /// The Universally Unique Identifier of the collection session
        /// </summary>
        string SessionUuid { get; }
        /// <summary>
        /// The configuration details of the collection session
        /// </summary>
        JObject SessionConfig { get; }
        #endregion
        #region Execution Context Info
        /// <summary>
        /// Information about the collection session's execution platform or context
        /// </summary>
        IPlatformInfo ExecutionContext { get; }
        #endregion
        #region Collection Info
        /// <summary>
        /// The instance ID of the collection
        /// </summary>
        string CollectionInstanceId { get; }
        /// <summary>
        /// The Universally Unique Identifier of the collection
        /// </summary>
        string CollectionUuid { get; }
        /// <summary>
        /// The DateTime of the beginning of the collection
        /// </summary>
        DateTime CollectionStart { get; }
        /// <summary>
        /// The DateTime of the end of the collection
        /// </summary>
        DateTime CollectionEnd { get; }
        #endregion
        /// <summary>
        /// Top level of that tree, with one record per asset type. It is typed as IList, so callers
        /// can index into it and enumerate it. Whether Add or Remove is allowed depends on the list
        /// the implementation returns, not on this interface.
        /// </summary>
        IList<ICollectionAssetTypeInfo> Collections { get; }
    }
}
