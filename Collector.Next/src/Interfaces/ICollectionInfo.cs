using Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Collector.Next.Interfaces
{
    /// <summary>
    /// Read-only record of one finished collection: the consumer type and instance that ran, the
    /// session it ran in, where it executed, its start and end times, and the assets gathered per
    /// asset type. Consumer and session values are exposed both as an id and a uuid, so callers
    /// must pick the one the receiving API expects. Nothing in the contract orders CollectionStart
    /// before CollectionEnd or says which time zone either uses, so code comparing them should not
    /// assume either.
    /// </summary>
    public interface ICollectionInfo
    {
        /// <summary>
        /// The id of the collection type configured and run resulting 
        /// in this collection 
        /// </summary>
        string ConsumerTypeId { get; }

        /// <summary>
        /// The name of the collection type 
        /// </summary>
        string ConsumerTypeName { get; }

        /// <summary>
        /// The description of the collection type 
        /// </summary>
        string ConsumerTypeDescription { get; }


        /// <summary>
        /// The id of the configured and run consumer instance resulting 
        /// in this collection 
        /// </summary>
        string ConsumerInstanceId { get; }

        /// <summary>
        /// The uuid of the configured and run collection type resulting 
        /// in this collection 
        /// </summary>
        string ConsumerUuid { get; }

        /// <summary>
        /// The consumer's information details 
        /// </summary>
        JObject ConsumerInformation { get; }



        /// <summary>
        /// The id of the configured and run session resulting 
        /// in this collection 
        /// </summary>
        string SessionInstanceId { get; }

        /// <summary>
        /// The uuid of the configured and run session resulting 
        /// in this collection 
        /// </summary>
        string SessionUuid { get; }

        /// <summary>
        /// The configuration of the session 
        /// </summary>
        JObject SessionConfig { get; }



        /// <summary>
        /// The execution context information 
        /// </summary>
        IPlatformInfo ExecutionContext { get; }



        /// <summary>
        /// The id of the resulting Execution provided from the Sio Collection 
        /// Information API 
        /// </summary>
        string CollectionInstanceId { get; }

        /// <summary>
        /// The id of the resulting Execution uuid provided from the Sio Collection 
        /// Information API 
        /// </summary>
        string CollectionUuid { get; }

        /// <summary>
        /// The date/time the collection started
        /// </summary>
        DateTime CollectionStart { get; }

        /// <summary>
        /// The date/time the collection stopped
        /// </summary>
        DateTime CollectionEnd { get; }

        /// <summary>
        /// The assets types making up this collection and the assets 
        /// resulting from the collection 
        /// </summary>
        IList<ICollectionAssetTypeInfo> Collections { get; }



    }
}
