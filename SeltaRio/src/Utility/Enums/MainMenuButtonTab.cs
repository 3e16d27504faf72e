/*
 * Main-menu tabs, used by IAppRunner.ChangeTab and UpdateTabsStatus.
 */
namespace SeltaRio.Utility.Enums {
    public enum MainMenuButtonTab {
        None,
        Collection,
        UploadSiokit,
        About,
        Help,
        LaunchWebPortal,
        SoftwareUpdate,
    }
}
