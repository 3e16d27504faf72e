/*
 * Login and address for the cluster API; PrismIp is left out of JSON both when writing and when
 * reading.
 */
namespace GartaTro.Collector.Nutanix.Models;

using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

/// <summary>
/// Class to hold Credentials for Nutanix
/// </summary>
[ExcludeFromCodeCoverage]
public class Credentials
{
    public string Username { get; set; }
    public string Password { get; set; }

    [JsonIgnore] public string PrismIp { get; set; }

    /// <summary>
    /// PrismIp as a URL host: an IPv6 address is put in brackets.
    /// </summary>
    [JsonIgnore] public string PrismHost => PrismIp.Contains(':') && !PrismIp.StartsWith("[") ? "[" + PrismIp + "]" : PrismIp;
    public string Port { get; set; }
}
