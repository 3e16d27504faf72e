/*
 * Declares how the local machine or a remote WMI host is added, reporting progress through
 * IProgress<IProgressDetails>, and how WMI information maps to a server object and its id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Settings;
using OpticalServerDTO = GartaTro.SyvoVel.BusinessObjects.Server;

namespace GartaTro.SyvoVel.Models
{
    public interface IServerModel
    {
        Task<Server> AddLocalServer(CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, string localhostServerAddress = null);
        /// <summary>
        /// The password is passed as a SecureString, not as plain text.
        /// </summary>
        Task<Server> AddWmiServer(string serverAddress, string username, System.Security.SecureString password, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);
        /// <summary>
        /// Returns the BusinessObjects Server under its OpticalServerDTO alias, which is a
        /// different type from the unaliased Server returned by the Add methods.
        /// </summary>
        OpticalServerDTO GetServer(WmiInformation wmiInformation);
        string GetServerId(WmiInformation wmiInformation);
        Task ClearTemporaryData(CancellationToken cancellationToken);
    }
}
