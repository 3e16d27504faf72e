/*
 * Overall host connection colour. gray is 0 and the default.
 */
namespace SeltaRio.Utility.Inventory {
    public enum HostConnectInfoOverallStatus {
        gray, green, red, yellow
    }
}
