namespace GartaTro.SyvoVel.DomainObjects
{
    /// <summary>
    /// Transport used to reach a target; only WMI has connection methods in these contracts.
    /// </summary>
    public enum CommunicationProtocol
    {
        Wmi,
        Ssh,
        VCenter
    }
}
