/*
 * The scan dialog of Rapid Discovery (network ranges, Active Directory, SSH, WMI, vCenter), used by
 * RapidDiscoveryServerSelectService, RapidDiscoveryScanModalService,
 * RapidDiscoveryScanModalController and the modal. It holds the input and DNS boxes, the
 * organisational units an Active Directory scan offers, progress and error text, and the Scan /
 * Cancel / Select all buttons.
 */
using System.Collections.ObjectModel;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Services.Modals.RapidDiscovery;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    public class RapidDiscoveryScanModalViewModel
    {
        public string WindowTitle { get; set; }
        public int? ModalMaxWidth { get; set; }
        public string Title { get; set; }
        public string Paragraph { get; set; }
        public TextBoxObject TextBox { get; set; } = new TextBoxObject();
        public TextBoxObject DnsText { get; set; } = new TextBoxObject();
        public bool OuListRequired { get; set; }
        public NotifyObject<ObservableCollection<OuDisplayModel>> OuList { get; set; } = new NotifyObject<ObservableCollection<OuDisplayModel>>();
        public NotifyObject<int> OuCount { get; set; } = new NotifyObject<int>();
        public NotifyObject<bool> OuExist { get; set; } = new NotifyObject<bool>();
        public NotifyObject<bool> AllSelected { get; set; } = new NotifyObject<bool>();
        public NotifyObject<bool> PartialSelected { get; set; } = new NotifyObject<bool>();
        public NotifyObject<bool> NoneSelected { get; set; } = new NotifyObject<bool> { Value = true };
        public NotifyObject<bool> AnySelected { get; set; } = new NotifyObject<bool>();
        public NotifyObject<bool> IsProcessing { get; set; } = new NotifyObject<bool>();
        public NotifyObject<bool> ShowProcessText { get; set; } = new NotifyObject<bool>();
        public NotifyObject<string> ProcessingText { get; set; } = new NotifyObject<string>();
        public NotifyObject<bool> HasError { get; set; } = new NotifyObject<bool>();
        public NotifyObject<string> ErrorMessage { get; set; } = new NotifyObject<string>();
        public ScanPhase ScanPhase { get; set; }
        public ButtonObject ScanButton { get; set; } = new ButtonObject();
        public ButtonObject CancelButton { get; set; }
        public ButtonObject SelectAllButton { get; set; }
    }
}
