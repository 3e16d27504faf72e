/*
 * Sets the SaveInventoryJson flag when the argument equals /inventoryJson, ignoring case;
 * repeating the switch leaves the flag true.
 */
using SeltaRio.Helper.Base;
using SeltaRio.Utility.Attributes;


namespace SeltaRio.Helper.Commands
{
    [CommandLine("/inventoryJson")]
    public sealed class SaveInventoryJsonCommand : SwitchCommandBase<SaveInventoryJsonCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.SaveInventoryJson = true;
            return true;
        }
    }
}
