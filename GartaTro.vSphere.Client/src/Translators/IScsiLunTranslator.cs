/*
 * Converts a storage device description into a ScsiLun record.
 */
namespace GartaTro.vSphere.Client.Translators
{
    public interface IScsiLunTranslator
    {
        DomainObjects.ScsiLun Translate(Proxy.ScsiLun proxyScsiLun);
    }
}
