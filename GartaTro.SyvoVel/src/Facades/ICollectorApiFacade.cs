/*
 * Async access to the collector API operations, each taking a CancellationToken. Most calls take
 * and return the service contract's request and response types. StartCollectorRunSession is built
 * from only a start time, and EndCollectorRunSession returns no response.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.CollectorApiService;

namespace GartaTro.SyvoVel.Facades
{
    public interface ICollectorApiFacade
    {
        Task<GetCollectorInfoResponse> GetCollectorInfo(GetCollectorInfoRequest request, CancellationToken cancellationToken);
        Task<NegotiateProtocolResponse> NegotiateProtocol(NegotiateProtocolRequest request, CancellationToken cancellationToken);
        Task<StartCollectorRunSessionResponse> StartCollectorRunSession(DateTime startTime, CancellationToken cancellationToken);
        Task<CollectorRunSessionDataResponse> CollectorRunSessionData(CollectorRunSessionDataRequest request, CancellationToken cancellationToken);
        Task EndCollectorRunSession(EndCollectorRunSessionRequest request, CancellationToken cancellationToken);
    }
}
