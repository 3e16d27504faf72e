/*
 * PCI device class codes, with base class and subclass packed into one 16-bit value.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public enum PciSigClass
    {
        EthernetController = 0x0200
    }
}
