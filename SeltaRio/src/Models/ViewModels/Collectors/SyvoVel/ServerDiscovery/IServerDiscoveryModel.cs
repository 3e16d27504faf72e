/*
 * Model behind server discovery. It holds the discovered physical servers, adds the local machine
 * asynchronously, creates a report at a given file path, and clears discovery data.
 */
using SeltaRio.Services.Windows.Shared;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using SeltaRio.Models.ViewModels.Shared;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.SyvoVel;
using GartaTro.Collector.Common.Interfaces;
using System.Net.Http;
using System.IO.Compression;
using SeltaRio.Services.Collectors;
using DotNetPLog.ActiveDirectory;
using System.DirectoryServices;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery
{
    public interface IServerDiscoveryModel
    {
        ObservableCollection<Server> PhysicalServers { get; set; }
        Task CreateReport(string filepath);  
        /// <summary>
        /// Progress goes out as IProgressDetails, and the token lets the caller abandon the add.
        /// </summary>
        Task AddLocalServer(CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);
        void ClearDiscoveryData();
    }
}
