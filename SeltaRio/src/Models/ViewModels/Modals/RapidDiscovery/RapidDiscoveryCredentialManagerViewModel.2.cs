/*
 * Models a credential manager window that hosts four panes: an empty-state pane, a group manager,
 * a group editor and a group selector. The outer view model creates all four panes up front, along
 * with its Mode and Title notify objects and the Quit button, so bindings find real objects from
 * the start. Source and WindowTitle start unset, and RunScan and PromptingForCreds start false.
 * The empty-state pane carries a fixed telemetry stage name.
 */
using Collector.UI.Common.Frameworks.MVVM;
using SeltaRio.Utility.CustomObjects;
using System.Diagnostics.CodeAnalysis;
using System.Security;

namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryCredentialManagerViewModel
    {
        public RapidDiscoveryCredentialManagerViewModel()
        {
            Mode = new NotifyObject<CredentialManagerMode>();
            Title = new NotifyObject<string>();            
            QuitButton = new ButtonObject();

            GroupManagerEmptyViewModel = new RapidDiscoveryCredentialGroupManagerEmptyViewModel();
            GroupManagerViewModel = new RapidDiscoveryCredentialGroupManagerViewModel();
            GroupEditorViewModel = new RapidDiscoveryCredentialGroupEditorViewModel();
            GroupSelectViewModel = new RapidDiscoveryCredentialGroupSelectorViewModel();
        }                  

        public bool RunScan { get; set; }
        public bool PromptingForCreds { get; set; }
        public string WindowTitle { get; set; }

        public NotifyObject<CredentialManagerMode> Mode { get; set; }
        public CredentialManagerSource Source { get; set; }
        public NotifyObject<string> Title { get; set; }        
        public ButtonObject QuitButton { get; set; }
        public RapidDiscoveryCredentialGroupManagerEmptyViewModel GroupManagerEmptyViewModel { get; set; }
        public RapidDiscoveryCredentialGroupManagerViewModel GroupManagerViewModel { get; set; }
        public RapidDiscoveryCredentialGroupSelectorViewModel GroupSelectViewModel { get; set; }        
        public RapidDiscoveryCredentialGroupEditorViewModel GroupEditorViewModel { get; set; }
    }

    public class RapidDiscoveryCredentialGroupManagerEmptyViewModel
    {
        public RapidDiscoveryCredentialGroupManagerEmptyViewModel()
        {
            CreateGroupButton = new ButtonObject();
            TelemetryContextStageName = "Credential Manager Empty";
        }
        public string DescriptionParagraph { get; set; }
        /// <summary>
        /// Private setter, so the stage name stays as the constructor set it.
        /// </summary>
        public string TelemetryContextStageName { get; private set; }
        public ButtonObject CreateGroupButton { get; set; }
    }
}
