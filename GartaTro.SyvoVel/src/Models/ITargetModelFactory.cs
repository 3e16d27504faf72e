using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Models
{
    /// <summary>
    /// Chooses the discovery model for a protocol.
    /// </summary>
    public interface ITargetModelFactory
    {
        ITargetModel GetTargetModel(CommunicationProtocol communicationProtocol);
    }
}
