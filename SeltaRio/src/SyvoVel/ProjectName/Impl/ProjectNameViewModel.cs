/*
 * Backs the wizard step where the user names the project. The name starts as this machine's host
 * name, and Next is enabled only while the name is non-empty. Next writes the name into the shared
 * configuration before raising NextClicked. Back and Cancel only raise their events for the wizard
 * to act on.
 */
using DotNetPLog;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;
using System.Net;
using SeltaRio.Models.Commands;
using System.Windows.Input;
using System.Threading.Tasks;
using SeltaRio.Controls.Base;
using SeltaRio.SyvoVel.Shared;

namespace SeltaRio.SyvoVel.ProjectName.Impl
{
    public class ProjectNameViewModel : IProjectNameViewModel
    {
        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;

        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }

        public string HeaderText { set; get; }
        /// <summary>
        /// Derived from DescriptionText, so the view can hide the description area when the string
        /// lookup gives nothing.
        /// </summary>
        public bool HasDescription => !string.IsNullOrEmpty(DescriptionText);
        public string DescriptionText { set; get; }
        public string HintText { set; get; }
        private string _projectName;
        public string ProjectName
        {
            set
            {
                _projectName = value;
                // Raising PropertyChanged keeps the bound text box in step when the name is set
                // from code, as InitializeLabels does.
                OnPropertyChanged();
            }
            get
            {
                return _projectName;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does no work on show or hide, so the name keeps whatever the user last typed.
        /// </summary>
        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            return Task.CompletedTask;
        }

        public ProjectNameViewModel(ISyvoVelConfigModel syvoVelConfigModel)
        {
            _syvoVelConfigModel = syvoVelConfigModel;
            Initialize();
        }

        public void Dispose()
        {
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
        }

        private void Initialize()
        {
            InitializeLabels();

            BackButtonAction = new RelayCommand(execute => BackClicked?.Invoke(this, EventArgs.Empty));
            CancelButtonAction = new RelayCommand(execute => CancelClicked?.Invoke(this, EventArgs.Empty));
            // Next can run only with a non-empty name; a name made only of spaces still passes
            // this check.
            NextButtonAction = new RelayCommand(
                canExecute => !string.IsNullOrEmpty(ProjectName),
                execute =>
                {
                    OnNextButtonClicked();
                });
        }

        private void InitializeLabels()
        {
            Strings.Initialize();
            HeaderText = Strings.GetString(Strings.StringIndex.SyvoVelProjectNameTitle);
            DescriptionText = Strings.GetString(Strings.StringIndex.SyvoVelProjectNameDescription);
            HintText = Strings.GetString(Strings.StringIndex.SyvoVelProjectNameHint);
            // Dns.GetHostName gives the local computer's name, so the step opens with a usable
            // default and Next already enabled.
            ProjectName = Dns.GetHostName();
        }

        private void OnNextButtonClicked()
        {
            // Value is read, changed and assigned back, so the change passes through the
            // Configuration holder's setter rather than only editing the instance in place.
            var config = _syvoVelConfigModel.Configuration.Value;
            config.ProjectName = ProjectName;
            _syvoVelConfigModel.Configuration.Value = config;
            NextClicked?.Invoke(this, EventArgs.Empty);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
