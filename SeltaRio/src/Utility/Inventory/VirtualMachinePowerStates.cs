/*
 * Virtual machine power states. none is 0 and the default.
 */
namespace SeltaRio.Utility.Inventory {
    public enum VirtualMachinePowerStates {
        none, poweredOff, poweredOn, suspended
    }
}
