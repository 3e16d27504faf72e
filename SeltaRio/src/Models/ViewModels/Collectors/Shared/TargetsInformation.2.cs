/*
 * Groups a list of TargetViewModel entries with two header texts, one labelled target and one
 * labelled status.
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
