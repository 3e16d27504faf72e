/*
 * Data for the dialog shown after a support bundle run. The constructor creates both buttons, so
 * they are not null when first bound. All text, the IsSuccess flag and ShowSupportSiteButton are
 * left for the caller to fill.
 */
using SeltaRio.Utility.CustomObjects;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.ViewModels.Modals.SupportBundle
{
    [ExcludeFromCodeCoverage]
    public class SupportBundleResultViewModel
    {
        public SupportBundleResultViewModel()
        {
            OpenSupportSiteButton = new ButtonObject();
            CloseButton = new ButtonObject();
        }
        public bool IsSuccess { get; set; }
        public string Title { get; set; }
        public string SupportBundlePathText { get; set; }
        public string SupportBundlePath { get; set; }
        public string FinalMessageOne { get; set; }
        public string FinalMessageTwo { get; set; }
        public bool ShowSupportSiteButton { get; set; }
        public ButtonObject OpenSupportSiteButton { get; set; }
        public ButtonObject CloseButton { get; set; }
    }
}
