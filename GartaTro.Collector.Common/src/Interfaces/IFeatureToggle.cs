using System.Collections.Generic;

namespace GartaTro.Collector.Common.Interfaces;

public interface IFeatureToggle
{
    /// <summary>
    /// Returns true if the specified featureName is enabled. False if not.
    /// </summary>
    /// <param name="featureName">The name of the feature to verify</param>
    bool IsEnabled(string featureName);

    /// <summary>
    /// Enables the specified featureName if not already enabled
    /// </summary>
    /// <param name="featureName">The name of the feature to enable</param>
    /// <returns>True if the featureName was previously disabled, false if already enabled.</returns>
    bool Enable(string featureName);
    
    /// <summary>
    /// Disables the specified featureName if not already disabled
    /// </summary>
    /// <param name="featureName">The name of the feature to disable</param>
    /// <returns>True if the featureName was previously enabled, false if already disabled.</returns>
    bool Disable(string featureName);

    /// <summary>
    /// Names of features currently switched on.
    /// </summary>
    IEnumerable<string> EnabledFeatures { get; }
}
