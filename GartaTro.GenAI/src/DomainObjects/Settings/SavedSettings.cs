/*
 * Root object of the JSON settings file; Targets lists the saved connection entries.
 */
using System.Collections.Generic;

namespace GartaTro.GenAI.DomainObjects.Settings
{
    public class SavedSettings
    {
        public List<Target> Targets { get; set; }
    }
}
