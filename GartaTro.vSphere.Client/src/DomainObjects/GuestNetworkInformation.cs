/*
 * Names a guest network and lists its IP addresses as plain strings; either one may be null.
 */
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects;

public class GuestNetworkInformation
{
    public string? Name
    {
        get;
        set;
    }

    public List<string>? IpAddresses
    {
        get;
        set;
    }
}
