/*
 * Limits what a discovery returns. Each protocol that takes a filter has its own kind; the server
 * controller builds it from the screen's named values (GetServerFilter).
 */
namespace GartaTro.SyvoVel.DomainObjects
{
    public interface IServerFilter
    {
        CommunicationProtocol CommunicationProtocol { get; }
    }
}
