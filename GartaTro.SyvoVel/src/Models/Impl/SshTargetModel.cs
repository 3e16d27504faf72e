using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Facades;
using GartaTro.SyvoVel.Resources;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.Models.Impl
{
    /// <summary>
    /// Linux discovery: the SSH asset type connects with the credential and reads the host's
    /// inventory, which becomes one server whose disks are its mounted file systems.
    /// </summary>
    public class SshTargetModel : ITargetModel
    {
        private readonly ISshAdaptorFacade _sshFacade;
        private readonly IStepProgressHandlerFactory _stepProgressHandlerFactory;
        private readonly ITrace _logger;

        public SshTargetModel(ISshAdaptorFacade sshFacade, IStepProgressHandlerFactory stepProgressHandlerFactory, ITrace logger)
        {
            _sshFacade = sshFacade;
            _stepProgressHandlerFactory = stepProgressHandlerFactory;
            _logger = logger;
        }

        public async Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, IServerFilter filter, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            // Two reported steps: connecting and reading the inventory.
            var progressHandler = _stepProgressHandlerFactory.Get(progressReport, 2, _logger);
            var login = remoteCredential.Credentials.First();
            // The second credential is the su user; sudo is fed the login password by the SSH
            // client, so its entry is not needed here.
            var elevatedLogin = remoteCredential.Credentials.Skip(1).FirstOrDefault();
            var elevationMethod = GetElevationMethod(remoteCredential.SshElevationMethod);

            var sshAdaptor = await _sshFacade.CreateSshAdaptor(new SshConfig
            {
                Host = serverAddress,
                SshUsername = login.Username,
                SshPassword = login.Password,
                ElevationMethod = elevationMethod,
                SuUsername = elevationMethod == "su" ? elevatedLogin?.Username : null,
                SuPassword = elevationMethod == "su" ? elevatedLogin?.Password : null
            }, cancellationToken, progressHandler.NextStepProgress("Initializing SSH adapter"));
            var sshInformation = await _sshFacade.GetSshInformation(sshAdaptor, cancellationToken, progressHandler.NextStepProgress("Querying SSH"));

            var disks = (sshInformation.StorageInformation?.LinuxMountedFileSystem ?? new List<GartaTro.AssetType.Ssh.DataModel.Disk.LinuxMountedFileSystem>())
                .Where(fileSystem => fileSystem.Size > 0)
                .Select(fileSystem => new Disk { Name = fileSystem.Mount, CapacityBytes = (long)fileSystem.Size })
                .OrderBy(disk => disk.Name)
                .ToList();

            var server = new Server
            {
                Id = sshInformation.HostName + "_" + sshInformation.SerialNumber,
                Name = string.IsNullOrWhiteSpace(sshInformation.HostName) ? serverAddress : sshInformation.HostName,
                ServerAddress = serverAddress,
                OperatingSystem = string.IsNullOrWhiteSpace(sshInformation.DistroName) ? sshInformation.OperatingSystem : sshInformation.DistroName,
                Domain = sshInformation.DomainName,
                Username = login.Username,
                Password = login.Password,
                CommunicationProtocol = CommunicationProtocol.Ssh,
                IsVirtual = sshInformation.IsVirtual,
                Disks = disks,
                RemoteCredential = remoteCredential,
                ServerAttributes = new Dictionary<string, string>()
            };

            progressHandler.Complete(Language.Finished);
            return new List<Server> { server };
        }

        /// <summary>
        /// The SSH client's names: su login is su, and the methods without elevation (none, the
        /// unprivileged login, the default) run commands as the login user.
        /// </summary>
        private static string GetElevationMethod(SshElevationMethod? sshElevationMethod)
        {
            switch (sshElevationMethod)
            {
                case SshElevationMethod.Sudo:
                    return "sudo";
                case SshElevationMethod.Su:
                case SshElevationMethod.SuLogin:
                    return "su";
                case SshElevationMethod.Doas:
                    return "doas";
                case SshElevationMethod.Pkexec:
                    return "pkexec";
                default:
                    return "none";
            }
        }
    }
}
