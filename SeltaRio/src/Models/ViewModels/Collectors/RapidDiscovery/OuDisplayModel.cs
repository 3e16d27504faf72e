/*
 * Pairs a name with a selection flag for a checkbox list. Both have private setters, so only the
 * constructors assign them.
 */
using SeltaRio.Utility.CustomObjects;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.ViewModels.Collectors.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class OuDisplayModel
    {
        public OuDisplayModel(string name)
        {
            Name = name;
            Selected = new NotifyObject<bool>();
        }

        /// <summary>
        /// The one-argument form leaves Selected.Value at its default; this form then stores the
        /// given flag in a new wrapper.
        /// </summary>
        public OuDisplayModel(string name, bool selected) : this(name)
        {
            Selected = new NotifyObject<bool>();
            Selected.Value = selected;
        }
        public string Name { get; private set; }
        public NotifyObject<bool> Selected { get; private set; }
    }
}
