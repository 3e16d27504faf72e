/*
 * Chooses the IServerModel implementation for a given protocol.
 */
using GartaTro.GenAI.DomainObjects;

namespace GartaTro.GenAI.Models
{
    public interface ITargetModelFactory
    {
        IServerModel GetServerModel(CommunicationProtocol communicationProtocol);
    }
}
