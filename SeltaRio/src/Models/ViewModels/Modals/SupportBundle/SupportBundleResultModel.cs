/*
 * Result of a support bundle attempt: a status value, a file path and an error message, all plain
 * settable properties.
 */
using SeltaRio.Services.Modals.SupportBundle;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.ViewModels.Modals.SupportBundle
{
    [ExcludeFromCodeCoverage]
    public class SupportBundleResultModel
    {
        public SupportBundleStatus Status { get; set; }
        public string FilePath { get; set; }
        public string ErrorMessage { get; set; }
    }
}
