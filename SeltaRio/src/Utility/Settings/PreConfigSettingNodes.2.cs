/*
 * Lists pre-configuration setting nodes, with None as the zero default.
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
