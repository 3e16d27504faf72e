using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.CollectorApiService;

namespace GartaTro.SyvoVel.Facades.Impl
{
    /// <summary>
    /// Each call gets its own client from the port type factory, runs the service's asynchronous
    /// operation and closes the client. Cancelling the token aborts the client, which ends the call.
    /// </summary>
    public class CollectorApiFacade : ICollectorApiFacade
    {
        private readonly IDPackPortTypeFactory _portTypeFactory;

        public CollectorApiFacade(IDPackPortTypeFactory portTypeFactory)
        {
            _portTypeFactory = portTypeFactory;
        }

        public Task<GetCollectorInfoResponse> GetCollectorInfo(GetCollectorInfoRequest request, CancellationToken cancellationToken)
        {
            return Invoke(client => Task.Factory.FromAsync(client.BeginGetCollectorInfo, client.EndGetCollectorInfo, request, null), cancellationToken);
        }

        public Task<NegotiateProtocolResponse> NegotiateProtocol(NegotiateProtocolRequest request, CancellationToken cancellationToken)
        {
            return Invoke(client => Task.Factory.FromAsync(client.BeginNegotiateProtocol, client.EndNegotiateProtocol, request, null), cancellationToken);
        }

        public Task<StartCollectorRunSessionResponse> StartCollectorRunSession(DateTime startTime, CancellationToken cancellationToken)
        {
            var request = new StartCollectorRunSessionRequest { startTime = startTime };
            return Invoke(client => Task.Factory.FromAsync(client.BeginStartCollectorRunSession, client.EndStartCollectorRunSession, request, null), cancellationToken);
        }

        public Task<CollectorRunSessionDataResponse> CollectorRunSessionData(CollectorRunSessionDataRequest request, CancellationToken cancellationToken)
        {
            return Invoke(client => Task.Factory.FromAsync(client.BeginCollectorRunSessionData, client.EndCollectorRunSessionData, request, null), cancellationToken);
        }

        public async Task EndCollectorRunSession(EndCollectorRunSessionRequest request, CancellationToken cancellationToken)
        {
            await Invoke(client => Task.Factory.FromAsync(client.BeginEndCollectorRunSession, client.EndEndCollectorRunSession, request, null), cancellationToken);
        }

        private async Task<T> Invoke<T>(Func<ValdafenPortType, Task<T>> operation, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var client = _portTypeFactory.GetValdafenPortType();
            var communicationObject = (ICommunicationObject)client;
            try
            {
                using (cancellationToken.Register(communicationObject.Abort))
                {
                    var response = await operation(client);
                    communicationObject.Close();
                    return response;
                }
            }
            catch (CommunicationException) when (cancellationToken.IsCancellationRequested)
            {
                throw new TaskCanceledException();
            }
            finally
            {
                if (communicationObject.State != CommunicationState.Closed)
                {
                    communicationObject.Abort();
                }
            }
        }
    }
}
