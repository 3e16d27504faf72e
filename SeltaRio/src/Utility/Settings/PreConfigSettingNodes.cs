/*
 * Preconfiguration setting node names. None is 0.
 */
namespace SeltaRio.Utility.Settings
{
    public enum PreConfigSettingNodes
    {
        None,
        IsSmokeTest,
        DurationHours,
        DurationDays,
        WebService,
        IsInventoryOnly
    }
}
