namespace GartaTro.SyvoVel.DomainObjects
{
    /// <summary>
    /// Transport used to reach a target; only WMI has connection methods in these contracts.
    /// </summary>
    public enum CommunicationProtocol
    {
        Wmi,
        Ssh,
        VCenter,
        // Members and names the discovery screens use (appended, so the values above stay the
        // same): the vCenter web services are also called ApiMetricService and EvteToWebServices,
        // and SSH is also spelled SSH.
        Winrm,
        ActiveDirectory,
        rest,
        SSH = Ssh,
        ApiMetricService = VCenter,
        EvteToWebServices = VCenter
    }
}
