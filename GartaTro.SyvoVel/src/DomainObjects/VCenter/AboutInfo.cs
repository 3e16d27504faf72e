/*
 * What a vSphere server tells about itself without a login.
 */
namespace GartaTro.SyvoVel.DomainObjects.VCenter
{
    public class AboutInfo
    {
        public ApiType ApiType { get; set; }
        public string Version { get; set; }
        public string InstanceUuid { get; set; }
    }
}
