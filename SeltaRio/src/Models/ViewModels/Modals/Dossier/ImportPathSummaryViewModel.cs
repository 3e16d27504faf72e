/*
 * The summary shown after importing a list of paths, how many were added and the result of each;
 * FileSystemSelectService and ImportPathSummaryService use it.
 */
using System.Collections.Generic;
using Collector.UI.Models.Models.Dossier;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Dossier
{
    public class ImportPathSummaryViewModel
    {
        public string Title { get; set; }
        public string SuccessfulText { get; set; }
        public string FailedText { get; set; }
        public string PathHeader { get; set; }
        public string StatusHeader { get; set; }
        public int SuccessfulCount { get; set; }
        public int FailedCount { get; set; }
        public List<PathImportSummary> ImportResults { get; set; }
        public ButtonObject OkButton { get; set; }
    }
}
