/*
 * Groups one IPv4 address with a list of IPv6 addresses; both may be null.
 */
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects;

public class IpAddress
{
    public string? Ipv4Address
    {
        get;
        set;
    }

    public List<string>? Ipv6Addresses
    {
        get;
        set;
    }
}
