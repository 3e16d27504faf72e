/*
 * Holds the list of saved targets as one settings record.
 */
using System.Collections.Generic;

namespace GartaTro.SyvoVel.DomainObjects.Settings
{
    public class SavedSettings
    {
        public List<Target> Targets { get; set; }
    }
}
