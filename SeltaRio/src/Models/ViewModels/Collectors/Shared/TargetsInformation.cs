/*
 * Groups two column headings with the list of targets shown under them, for a target and status
 * table.
 */
using SeltaRio.Models.ViewModels.Entities;
using System.Collections.Generic;

namespace SeltaRio.Models.ViewModels.Collectors.Shared
{
    public class TargetsInformation
    {
        public string TargetHeader { get; set; }
        public string StatusHeader { get; set; }
        public List<TargetViewModel> Targets { get; set; }
    }
}
