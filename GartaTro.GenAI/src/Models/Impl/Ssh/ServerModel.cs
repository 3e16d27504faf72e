using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.BusinessObjects;
using GartaTro.GenAI.DomainObjects;

namespace GartaTro.GenAI.Models.Impl.Ssh
{
    public class ServerModel : IServerModel
    {
        private const string SupportedLoopbackAddress = "127.0.0.1";
        private readonly IStepProgressHandlerFactory _stepProgressHandlerFactory;
        private readonly ITrace _logger;

        public ServerModel(IStepProgressHandlerFactory stepProgressHandlerFactory, ITrace logger)
        {
            _stepProgressHandlerFactory = stepProgressHandlerFactory;
            _logger = logger;
        }

        public Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            // The handler is sized for three steps to match the three NextStepProgress calls
            // below. The null-conditional calls let the factory return null. All steps are
            // reported before the address check, so a failing address still shows every step.
            var progress = _stepProgressHandlerFactory.Get(progressReport, 3, _logger);
            progress?.NextStepProgress("Discovering server...");
            progress?.NextStepProgress("Collecting GPU information...");
            progress?.NextStepProgress("Collecting local disk information...");

            ThrowIfSimulatedConnectivityException(serverAddress);

            // The L suffix keeps each capacity product in long: 100 × 1024³ = 107,374,182,400
            // bytes, which is beyond the int range.
            var server = new Server
            {
                HostName = serverAddress,
                OperatingSystem = "Linux",
                GpuCount = 2,
                Disks = new List<Disk>
                {
                    new Disk { Name = "sda1", CapacityBytes = 100L * 1024 * 1024 * 1024 }, // 100 GB
                    new Disk { Name = "sda2", CapacityBytes = 200L * 1024 * 1024 * 1024 }, // 200 GB
                    new Disk { Name = "sda3", CapacityBytes = 300L * 1024 * 1024 * 1024 }, // 300 GB
                }
            };

            return Task.FromResult(new List<Server> { server });
        }

        private static void ThrowIfSimulatedConnectivityException(string serverAddress)
        {
            // The loopback address returns early; every other address ends in one of the
            // exceptions below.
            if (string.Equals(serverAddress, SupportedLoopbackAddress, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            switch (serverAddress)
            {
                case "127.0.0.2":
                    throw new SocketException(10064);
                case "127.0.0.3":
                    throw new SocketException(10061);
                case "127.0.0.4":
                    throw new Exception("Test exception details");
                default:
                    // Any unlisted address, including null, an empty string or a hostname, throws
                    // SocketException with this code.
                    throw new SocketException(10065);
            }
        }
    }
}
