/*
 * Holds the inputs of an Active Directory scan dialog: server and domain text fields, two boolean
 * options, and Scan and Cancel commands assigned by the caller.
 */
using SeltaRio.Models.Classes;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.ConnectViaADViewModels
{
    public class ADScanConfigurationViewModel
    {
        public string Title { get; set; }
        public string Notes { get; set; }

        public StringField ActiveDirectoryServer { get; set; }
        public StringField Domain { get; set; }

        public Field<bool> PromptForCredentials { get; set; }

        public Field<bool> ServersOnly { get; set; }

        public string ScanButtonText { get; set; }

        //Commands
        public ICommand Scan { get; set; }
        public ICommand Cancel { get; set; }

    }
}
