/*
 * Answers whether a named feature is on and lists enabled features.
 */
using System.Collections.Generic;
namespace Collector.Common.Interfaces
{
    public interface IFeatureToggle
    {
        bool IsEnabled(string feature);
        IEnumerable<string> EnabledFeatures { get; }
    }
}
