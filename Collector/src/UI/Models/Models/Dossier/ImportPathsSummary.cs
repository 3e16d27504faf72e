/*
 * Collects per-path import results; the two counts are stored, not computed from the list.
 */
using System.Collections.Generic;

namespace Collector.UI.Models.Models.Dossier
{
    public class ImportPathsSummary
    {
        public List<PathImportSummary> PathImportSummaries { get; set; }

        public int SuccessfulCount { get; set; }

        public int FailedCount { get; set; }
    }
}
