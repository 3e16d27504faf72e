/*
 * Server API type names that tell a central management server apart from a single host agent.
 */
namespace GartaTro.vSphere.Client.DomainObjects
{
    public static class VSphereApiType
    {
        public const string VirtualCenter = "VirtualCenter";
        public const string HostAgent = "HostAgent";
    }
}
