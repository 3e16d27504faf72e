/*
 * Whether an Active Directory scan returns server computers only or every computer.
 */
namespace GartaTro.SyvoVel.DomainObjects.Impl
{
    public class ActiveDirectoryServerFilter : IServerFilter
    {
        public CommunicationProtocol CommunicationProtocol => CommunicationProtocol.ActiveDirectory;
        public bool ServersOnly { get; set; }
    }
}
