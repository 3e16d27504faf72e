/*
 * Describes one drop-down option: a label, a tooltip, a time span, and an enabled flag held in a
 * NotifyObject.
 */
using SeltaRio.Utility.CustomObjects;
using System;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class DropDownOptions
    {
        public string Description { get; set; }
        public NotifyObject<bool> IsEnabled { get; set; }
        public TimeSpan Time { get; set; }
        public string ToolTip { get; set; }
    }
}
