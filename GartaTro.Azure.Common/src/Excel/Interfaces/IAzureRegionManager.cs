/*
 * Contract whose single method returns a list of region strings.
 */
using System.Collections.Generic;

namespace GartaTro.Azure.Common.Excel.Interfaces
{
    public interface IAzureRegionManager
    {
        List<string> GetRegionList();
    }
}
