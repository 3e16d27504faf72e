/*
 * Maps each main menu button to a zero-based tab index.
 */

namespace SeltaRio.Utility.Enums
{
    public sealed class MainMenuButtonTabHelper : EnumHelper<MainMenuButtonTabHelper, MainMenuButtonTab>
    {
        private MainMenuButtonTabHelper() : base("Main Menu Buttons")
        {
        }

        public int MapEnumToTab(MainMenuButtonTab value)
        {
            // Collection through Help take indexes 0 to 4 in the listed order; None and any
            // undefined value also return 0, the same index as Collection.
            switch(value)
            {
                case MainMenuButtonTab.Collection:
                    return 0;
                case MainMenuButtonTab.UploadSiokit:
                    return 1;
                case MainMenuButtonTab.About:
                    return 2;
                case MainMenuButtonTab.SoftwareUpdate:
                    return 3;
                case MainMenuButtonTab.Help:
                    return 4;
                case MainMenuButtonTab.None:
                default:
                    return 0;
            }
        }
    }
}
