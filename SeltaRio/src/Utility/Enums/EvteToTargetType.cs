/*
 * Kind of vSphere item in the selection modal. CLUSTER is 0 and the default.
 */
namespace SeltaRio.Utility.Enums {
    public enum EvteToTargetType {
        CLUSTER, DATACENTER
    }
}
