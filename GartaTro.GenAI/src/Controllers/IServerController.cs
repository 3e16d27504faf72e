/*
 * Contract for starting server discovery at one address with a credential set, reporting progress
 * through IProgress and returning the servers found.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.BusinessObjects;
using GartaTro.GenAI.DomainObjects;

namespace GartaTro.GenAI.Controllers
{
    public interface IServerController
    {
        Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);
    }
}
