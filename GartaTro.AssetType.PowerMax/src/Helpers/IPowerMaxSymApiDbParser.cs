/*
 * What the adaptor and the collector screens read from a parsed system DB file (the "info" query's
 * result).
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public interface IPowerMaxSymApiDbParser
    {
        PowerMaxProductType ProductType { get; }
        int Major { get; }
        int Minor { get; }
        string Version { get; }
        string Filename { get; }
        List<PowerMaxSid> SymIds { get; }
    }
}
