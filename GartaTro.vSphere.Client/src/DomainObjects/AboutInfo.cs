/*
 * Carries four nullable text fields that describe a server: its version, full name, API type and
 * instance UUID. Nothing here validates them or sets defaults.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class AboutInfo
{
    public string? Version
    {
        get;
        set;
    }

    public string? FullName
    {
        get;
        set;
    }

    public string? ApiType
    {
        get;
        set;
    }

    public string? InstanceUuid
    {
        get;
        set;
    }
}
