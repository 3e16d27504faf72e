/*
 * Maps a power-state string to display text, where only a parse to suspended yields "Suspended".
 */
using System;

namespace SeltaRio.Utility.Inventory
{
    public static class VirtualMachinePowerStatesHelper
    {
        public static string ConvertVmPowerStatusToDisplayString(string value)
        {
            VirtualMachinePowerStates platformState = VirtualMachinePowerStates.none;
            // TryParse fails on null or unknown text, and every failed or unmatched case returns
            // an empty string.
            bool status = Enum.TryParse(value, out platformState);
            if (status)
            {
                switch (platformState)
                {
                    case VirtualMachinePowerStates.suspended:
                        return "Suspended";
                    default:
                        return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
