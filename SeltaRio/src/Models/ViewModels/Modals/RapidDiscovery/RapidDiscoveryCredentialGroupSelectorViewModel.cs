/*
 * Backs a dialog for choosing credential groups. It holds a description, an observable list of
 * groups whose Selected flags mark the choice, and buttons to open the credential manager or to
 * scan.
 */
using System;
using System.Resources;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Common.Helper.WinCredentialsUi;
using Security = System.Security;
using GartaTro.Collector.Next.Interfaces;

namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery

{
    public class RapidDiscoveryCredentialGroupSelectorViewModel
    {
        public RapidDiscoveryCredentialGroupSelectorViewModel()
        {
            // Notify Properties
            DescriptionParagraph = new NotifyObject<String>();
            // Only the wrapper is created here; this constructor does not set the list of groups
            // inside it.
            CredentialGroups = new NotifyObject<ObservableCollection<CredentialGroupSelect>>();
            
            CredentialManagerButton = new ButtonObject();
            ScanButton = new ButtonObject();
            
            // This stage name differs from the manager dialog's and is set once through the
            // private setter.
            TelemetryContextStageName = "Credential Manager Group Select";
        }
        
        public String TelemetryContextStageName { get; private set; }
        
        public NotifyObject<String> DescriptionParagraph { get; set; }
        
        public NotifyObject<ObservableCollection<CredentialGroupSelect>> CredentialGroups { get; set; }
        
        public ButtonObject CredentialManagerButton { get; set; }
        
        public ButtonObject ScanButton { get; set; }
    }
}
