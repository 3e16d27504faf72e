/*
 * Lets the user choose between uploading online and producing an offline package. The choice lives
 * in RunOption, which starts from the configuration's current UploadOption. Every change to
 * RunOption is copied into the shared configuration at once, so the choice is recorded before Next
 * is pressed. Next and cancel can always run and only raise their events. Back is gated by
 * CanGoBack, which starts as false.
 */
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.GenAI.Config;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SeltaRio.GenAI.UploadOptions.Impl
{
    public class GenAIUploadOptionsViewModel : IGenAIUploadOptionsViewModel
    {
        private readonly IGenAIConfigModel _genAIConfigModel;
        /// <summary>
        /// Makes Dispose run its teardown only once; repeated calls return early.
        /// </summary>
        private bool _isDisposed;

        public GenAIUploadOptionsViewModel(IGenAIConfigModel genAIConfigModel)
        {
            _genAIConfigModel = genAIConfigModel;

            Initialize();
        }

        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;

        public string Title { get; set; }
        public string SupportLinkText { get; set; }
        public string UseWebServiceLabel { get; set; }
        public string UseWebServiceNotes { get; set; }
        public string UploadLabel { get; set; }
        public string UploadNotes { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        /// <summary>
        /// A plain property with no change notification; the back command's canExecute reads it.
        /// </summary>
        public bool CanGoBack { get; set; }
        /// <summary>
        /// Seeded from the shared configuration, so returning to this step shows the last stored
        /// choice, which is UploadNow when nothing has changed it.
        /// </summary>
        public NotifyObject<CollectorRunOutputOptions> RunOption { get; set; }
        public NotifyObject<bool> IsProcessing { get; set; }

        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }

        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;

            // Unsubscribes before disposing RunOption so RunOptionChanged no longer runs for this
            // instance once it is torn down.
            if (RunOption != null)
            {
                RunOption.PropertyChanged -= RunOptionChanged;
                RunOption.Dispose();
            }

            IsProcessing?.Dispose();
        }

        private void Initialize()
        {
            Title = Strings.GetString(Strings.StringIndex.CONNECT_OPTIONS_TITLE);
            SupportLinkText = Strings.GetString(Strings.StringIndex.GAI_SAVED_SETTINGS_TITLE) + " Support";
            UseWebServiceLabel = Strings.GetString(Strings.StringIndex.OPTIONS_CONNECT_LABEL);
            UseWebServiceNotes = Strings.GetString(Strings.StringIndex.OPTIONS_CONNECT_NOTES_LINE1);
            UploadLabel = Strings.GetString(Strings.StringIndex.OPTIONS_UPLOAD_LABEL);
            UploadNotes = Strings.GetString(Strings.StringIndex.OPTIONS_UPLOAD_NOTES_LINE1);
            BackButtonText = Strings.GetString(Strings.StringIndex.BACKBUTTON);
            CancelButtonText = Strings.GetString(Strings.StringIndex.CANCELBUTTON);
            NextButtonText = Strings.GetString(Strings.StringIndex.NEXTBUTTON);
            // Set to false here, so the back command's canExecute returns false unless CanGoBack
            // is later set to true.
            CanGoBack = false;
            IsProcessing = new NotifyObject<bool>();
            RunOption = new NotifyObject<CollectorRunOutputOptions> { Value = _genAIConfigModel.Configuration.Value.UploadOption };

            // Subscribed after Value is seeded, so the initial value is not copied back into the
            // configuration.
            RunOption.PropertyChanged += RunOptionChanged;

            NextButtonAction = new RelayCommand(
                canExecute: (x) => true,
                execute: (x) =>
                {
                    NextClicked?.Invoke(this, EventArgs.Empty);
                }
            );

            CancelButtonAction = new RelayCommand(
                canExecute: (x) => true,
                execute: (x) =>
                {
                    CancelClicked?.Invoke(this, EventArgs.Empty);
                }
            );

            BackButtonAction = new RelayCommand(
                canExecute: (x) =>
                {
                    return CanGoBack;
                },
                execute: (x) =>
                {
                    BackClicked?.Invoke(this, EventArgs.Empty);
                }
            );
        }

        /// <summary>
        /// Runs for any property change on RunOption; the property name is ignored and the current
        /// value is always written to UploadOption, then the configuration is assigned back through
        /// its Value setter.
        /// </summary>
        private void RunOptionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var config = _genAIConfigModel.Configuration.Value;
            config.UploadOption = RunOption.Value;
            _genAIConfigModel.Configuration.Value = config;
        }
    }
}
