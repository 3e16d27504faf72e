/*
 * The closing screen of a GenAI run (ICollectionCompleteViewModel), working like the server flow's
 * CollectorRunCompletedViewModel; GenAIViewModelWrapper's container and GenAIViewModel use it. Each
 * time it becomes visible it takes the run name and start time from the shared configuration, the
 * elapsed time up to now, and builds the completion message from the upload option. Its buttons only
 * raise NextClicked (main menu) or CancelClicked (quit).
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.GenAI.Config;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Next.Interfaces;

namespace SeltaRio.GenAI.CollectionComplete.Impl
{
    public class CollectionCompleteViewModel : ICollectionCompleteViewModel
    {
        private readonly IGenAIConfigModel _genAIConfigModel;
        private readonly IMetaConfiguration _metaConfiguration;
        private string _message;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;

        public CollectionCompleteViewModel(IGenAIConfigModel genAIConfigModel, IMetaConfiguration metaConfiguration)
        {
            _genAIConfigModel = genAIConfigModel;
            _metaConfiguration = metaConfiguration;

            CompletedMessage = Strings.GetString(Strings.StringIndex.COMPLETED_MESSAGE);
            QuitButtonText = Strings.GetString(Strings.StringIndex.QUIT_UPPERCASE);
            GoToMainMenuButtonText = Strings.GetString(Strings.StringIndex.GO_TO_MAIN_MENU_UPPERCASE);
            CollectorRunName = new StringField { Label = Strings.GetString(Strings.StringIndex.RUN_NAME) };
            StartTime = new Field<DateTime> { Label = Strings.GetString(Strings.StringIndex.START_TIME) };
            TimeElapsed = new Field<TimeSpan> { Label = Strings.GetString(Strings.StringIndex.TIME_ELAPSED) };

            GoToMainMenuButtonAction = new RelayCommand(execute => NextClicked?.Invoke(this, EventArgs.Empty));
            QuitButtonAction = new RelayCommand(execute => CancelClicked?.Invoke(this, EventArgs.Empty));
        }

        public StringField CollectorRunName { get; set; }
        public Field<DateTime> StartTime { get; set; }
        public Field<TimeSpan> TimeElapsed { get; set; }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                NotifyPropertyChanged();
            }
        }

        public string CompletedMessage { get; set; }
        public string GoToMainMenuButtonText { get; set; }
        public string QuitButtonText { get; set; }

        public ICommand GoToMainMenuButtonAction { get; set; }
        public ICommand QuitButtonAction { get; set; }

        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            if (relatedView.Control.IsVisible)
            {
                var configuration = _genAIConfigModel.Configuration.Value;
                // The same run name the collector run screen showed; the run has just ended, so the
                // elapsed time runs from its start until now.
                CollectorRunName.Value = configuration.ProjectName ?? configuration.SiokitFileName ?? System.Net.Dns.GetHostName();
                StartTime.Value = configuration.StartTime;
                TimeElapsed.Value = DateTime.Now - configuration.StartTime;
                Message = string.Format(Strings.GetString(configuration.UploadOption == CollectorRunOutputOptions.UploadNow
                    ? Strings.StringIndex.COMPLETED_MESSAGE_COLLECT_AND_UPLOAD_SUCCESS
                    : Strings.StringIndex.COMPLETED_MESSAGE_COLLECT), _metaConfiguration?.AppUrl);
            }

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            BackClicked = null;
            NextClicked = null;
            CancelClicked = null;
            PropertyChanged = null;
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
