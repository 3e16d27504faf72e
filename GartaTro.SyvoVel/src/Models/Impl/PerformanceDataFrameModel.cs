/*
 * Builds one snapshot of a server's performance counters by opening a WMI connection with the
 * server's address and credentials, then reading processor, memory, free physical memory, network
 * and disk figures through it. Each reading is awaited in turn, so the queries run one after
 * another on the same connector rather than in parallel.
 */
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Facades;
using Server = GartaTro.SyvoVel.DomainObjects.Server;

using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Models.Impl {
    public class PerformanceDataFrameModel : IPerformanceDataFrameModel {
        private readonly IWmiFacade _wmiFacade;
        private readonly IDiskModel _diskModel;

        public PerformanceDataFrameModel(IWmiFacade wmiFacade, IDiskModel diskModel) {
            _wmiFacade = wmiFacade;
            _diskModel = diskModel;
        }

        /// <summary>
        /// The frame is stamped with the caller's reportTimestamp, not with the time the readings
        /// finish. If any query throws, the exception propagates and no partial frame is returned.
        /// </summary>
        public async Task<PerformanceDataFrame> Get(Server target, System.DateTime reportTimestamp, CancellationToken cancellationToken) {
            var wmiConnector = _wmiFacade.CreateWmiConnector(target.ServerAddress, target.Username, target.Password);
            var performanceDataFrame = new PerformanceDataFrame(target, reportTimestamp) {
                CpuCoreListMeasurements = await _wmiFacade.GetProcessorPerformanceList(wmiConnector, cancellationToken),
                MemoryMeasurements = await _wmiFacade.GetMemoryPerformance(wmiConnector, cancellationToken),
                FreePhysicalMemoryKb = await _wmiFacade.GetFreePhysicalMemory(wmiConnector, cancellationToken),
                NetworkInterfacesMeasurements = await _wmiFacade.GetNetworkInterfacePerformanceList(wmiConnector, cancellationToken),
                RawDiskListMeasurements = await _diskModel.GetRawDiskPerformanceList(wmiConnector, cancellationToken),
                FormattedDiskListMeasurements = await _diskModel.GetFormattedDiskPerformanceList(wmiConnector, cancellationToken)
            };
            return performanceDataFrame;
        }
    }
}
