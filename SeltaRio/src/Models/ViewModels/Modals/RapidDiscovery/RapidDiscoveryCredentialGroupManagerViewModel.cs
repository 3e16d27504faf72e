/*
 * Backs the credential group manager dialog. It holds an observable list of groups, each with its
 * own Edit command, plus Cancel and Create Group buttons and a fixed telemetry stage name.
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
    public class RapidDiscoveryCredentialGroupManagerViewModel
    {
        public RapidDiscoveryCredentialGroupManagerViewModel()
        {
            // Notify Properties
            CredentialGroups = new NotifyObject<ObservableCollection<CredentialGroupEdit>>();
            
            CancelButton = new ButtonObject();
            CreateGroupButton = new ButtonObject();
            
            // Set once here. The private setter keeps this label fixed for the lifetime of the
            // view model.
            TelemetryContextStageName = "Credential Manager Group Manager";
        }
        
        public String DescriptionParagraph { get; set; }
        
        public String TelemetryContextStageName { get; private set; }
        
        public NotifyObject<ObservableCollection<CredentialGroupEdit>> CredentialGroups { get; set; }
        
        public ButtonObject CancelButton { get; set; }
        
        public ButtonObject CreateGroupButton { get; set; }
    }
}
