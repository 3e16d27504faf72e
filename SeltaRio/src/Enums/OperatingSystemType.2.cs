/*
 * Operating system kinds: WINDOWS, LINUX and EVTETO.
 */
namespace SeltaRio.Enums
{
    public enum OperatingSystemType
    {
        WINDOWS,
        LINUX,
        EVTETO
    }
}
