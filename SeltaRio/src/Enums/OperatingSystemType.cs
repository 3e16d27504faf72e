/*
 * Two enums: the operating system family of a target, and whether the target is a hypervisor,
 * virtual or physical.
 */
namespace SeltaRio.Enums
{
    public enum OperatingSystemType
    {
        WINDOWS,
        LINUX,
        EVTETO
    }

    public enum TargetType
    {
        HYPERVISOR,
        VIRTUAL,
        PHYSICAL
    }
}
