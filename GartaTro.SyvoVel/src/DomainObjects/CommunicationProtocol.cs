namespace GartaTro.SyvoVel.DomainObjects
{
    /// <summary>
    /// Transport used to reach a target; discovery has a model for WMI, SSH, vCenter and Active
    /// Directory.
    /// </summary>
    public enum CommunicationProtocol
    {
        Wmi,
        Ssh,
        VCenter,
        // Members and names the discovery screens use (appended, so the values above stay the
        // same): the vCenter web services are also called ApiMetricService and EvteToWebServices,
        // and SSH is also spelled SSH. Https is the certificate check of the remote server modal.
        Winrm,
        ActiveDirectory,
        rest,
        Https,
        SSH = Ssh,
        ApiMetricService = VCenter,
        EvteToWebServices = VCenter
    }
}
