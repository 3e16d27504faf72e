/*
 * Contract shared by the entry-point model and the protocol-specific models, so discovery can be
 * forwarded from one to the other with the same arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.BusinessObjects;
using GartaTro.GenAI.DomainObjects;

namespace GartaTro.GenAI.Models
{
    public interface IServerModel
    {
        Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);
    }
}
