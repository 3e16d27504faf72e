/*
 * Names three communication protocols, each with an explicit integer value.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
    public enum CommunicationProtocol
    {
        Wmi = 0,
        Ssh = 1,
        VCenter = 2,
    }
}
