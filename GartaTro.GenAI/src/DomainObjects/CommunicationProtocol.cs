/*
 * Protocols for reaching a server; Ssh is the only member.
 */
namespace GartaTro.GenAI.DomainObjects
{
    public enum CommunicationProtocol
    {
        Ssh
    }
}
