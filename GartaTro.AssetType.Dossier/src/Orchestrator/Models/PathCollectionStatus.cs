/*
 * Collection state of one path. Each Description gives its display text, for example
 * CompletedWithErrors reads "Completed with Errors" and None reads "Not Started".
 */
using System.ComponentModel;

namespace GartaTro.AssetType.Dossier.Orchestrator.Models
{
    public enum PathCollectionStatus
    {
        [Description("Not Started")]
        None,
        [Description("Completed")]
        Completed,
        [Description("Completed with Errors")]
        CompletedWithErrors,
        [Description("In Progress")]
        InProgress,
        [Description("Error")]
        Error,
        [Description("Cancelled")]
        Cancelled
    }
}
