/*
 * Handles the step where the user names the project. The name defaults to the machine's raw host
 * name, unsanitized unlike the file name step, and is held in ProjectName with change
 * notification. The next command can run only while the name is non-blank. When run, it writes the
 * name into the shared configuration and raises NextClicked. Until then this step leaves the
 * configuration's ProjectName as it was. Back and cancel only raise their events.
 */
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.GenAI.Config;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SeltaRio.GenAI.ProjectName.Impl
{
    public class ProjectNameViewModel : IProjectNameViewModel
    {
        /// <summary>
        /// Shared wizard configuration; this step writes only its ProjectName.
        /// </summary>
        private readonly IGenAIConfigModel _genAIConfigModel;

        private string _projectName;

        public ProjectNameViewModel(IGenAIConfigModel genAIConfigModel)
        {
            _genAIConfigModel = genAIConfigModel;

            Initialize();
        }

        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }

        public string Title { get; set; }
        public string SupportLinkText { get; set; }
        public string HeaderText { get; set; }
        public string DescriptionText { get; set; }

        /// <summary>
        /// Computed from DescriptionText with no change event of its own; DescriptionText is set
        /// once during initialization.
        /// </summary>
        public bool HasDescription
        {
            get
            {
                return !string.IsNullOrEmpty(this.DescriptionText);
            }
        }

        public string HintText { get; set; }
        public string ProjectName
        {
            get
            {
                return _projectName;
            }
            set
            {
                // Raises PropertyChanged so bindings see the edited name; the next command's
                // canExecute reads this same property.
                _projectName = value;
                OnPropertyChanged();
            }
        }
        public string BackButtonText { get; set; }
        public string NextButtonText { get; set; }
        public string CancelButtonText { get; set; }

        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the back, cancel and next subscribers so the wizard's handlers are no longer
        /// reachable from this instance.
        /// </summary>
        public void Dispose()
        {
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
        }

        private void Initialize()
        {
            InitializeLabels();

            BackButtonAction = new RelayCommand(
                execute: (x) =>
                {
                    BackClicked?.Invoke(this, EventArgs.Empty);
                }
            );

            CancelButtonAction = new RelayCommand(
                execute: (x) =>
                {
                    CancelClicked?.Invoke(this, EventArgs.Empty);
                }
            );

            NextButtonAction = new RelayCommand(
                canExecute: (canExecute) =>
                {
                    // Null, empty or whitespace-only names keep Next disabled; for example "  "
                    // blocks it, while the host name default allows it.
                    return !string.IsNullOrWhiteSpace(this.ProjectName);
                },
                execute: (x) =>
                {
                    OnNextButtonClicked();
                }
            );
        }

        private void InitializeLabels()
        {
            Strings.Initialize();

            // Reuses the saved-settings title string, so this step carries the same title and
            // support link text as that step.
            Title = Strings.GetString(Strings.StringIndex.GAI_SAVED_SETTINGS_TITLE);
            SupportLinkText = Strings.GetString(Strings.StringIndex.GAI_SAVED_SETTINGS_TITLE) + " Support";
            HeaderText = Strings.GetString(Strings.StringIndex.GAI_PROJECT_NAME_LABEL);
            DescriptionText = Strings.GetString(Strings.StringIndex.GAI_PROJECT_NAME_DESCRIPTION);
            HintText = Strings.GetString(Strings.StringIndex.GAI_PROJECT_NAME_HINT);
            BackButtonText = Strings.GetString(Strings.StringIndex.BACKBUTTON);
            NextButtonText = Strings.GetString(Strings.StringIndex.NEXTBUTTON);
            CancelButtonText = Strings.GetString(Strings.StringIndex.CANCELBUTTON);
            // Set during construction, before any view has subscribed, so this first value raises
            // PropertyChanged with no listeners.
            this.ProjectName = System.Net.Dns.GetHostName();
        }

        private void OnNextButtonClicked()
        {
            // Reads, edits and writes back the shared GenAIConfig so the name passes through the
            // NotifyObject's Value setter.
            var config = _genAIConfigModel.Configuration.Value;
            config.ProjectName = this.ProjectName;
            _genAIConfigModel.Configuration.Value = config;

            NextClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the ProjectName setter raises
        /// a change event for "ProjectName".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
