/*
 * Distinguishes cluster from datacenter targets; CLUSTER is the zero default.
 */
namespace SeltaRio.Utility.Enums
{
    public enum EvteToTargetType
    {
        CLUSTER,
        DATACENTER
    }
}
