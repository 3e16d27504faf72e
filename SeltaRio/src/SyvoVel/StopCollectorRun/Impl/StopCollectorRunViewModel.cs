/*
 * Holds the text and commands of the confirmation modal shown before a collector run is stopped.
 * The exit code given at construction picks the title and body once, in InitializeLabels. The Yes
 * and No commands only raise events, so subscribers decide the outcome.
 */
using DotNetPLog;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.Enums;
using System;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.StopCollectorRun.Impl
{
    public class StopCollectorRunViewModel : IStopCollectorRunViewModel
    {
        /// <summary>
        /// Read only by InitializeLabels, so later changes to the exit code cannot change the
        /// texts.
        /// </summary>
        private readonly ExitCodes _exitCode;

        public StopCollectorRunViewModel(ExitCodes exitCode)
        {
            _exitCode = exitCode;

            Initialize();
        }

        private void Initialize()
        {
            InitializeLabels();
            // Each command just raises its event. With no subscriber, clicking does nothing.
            YesButtonAction = new RelayCommand(execute => YesClicked?.Invoke(this, EventArgs.Empty));
            NoButtonAction = new RelayCommand(execute => NoClicked?.Invoke(this, EventArgs.Empty));
        }

        public string Title { get; set; }
        public string Body { get; set; }
        public string NoButtontext { get; set; }
        public string YesButtontext { get; set; }
        public ICommand NoButtonAction { get; set; }
        public ICommand YesButtonAction { get; set; }

        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;
        /// <summary>
        /// Drops all subscribers, including CancelClicked, which no code shown here raises.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }

        private void InitializeLabels()
        {
            // The button texts are fixed literals. Title and body are looked up from Strings,
            // which is initialized first.
            Strings.Initialize();
            YesButtontext = "Yes";
            NoButtontext = "No";

            // Only COLLECTOR_RUN_CANCELLED gets the cancel texts. Every other code, listed or not,
            // gets the stop texts. For example, EULA_DECLINED shows the STOP_RUN label and
            // confirmation.
            switch (_exitCode)
            {
                case ExitCodes.COLLECTOR_RUN_CANCELLED:
                    Title = Strings.GetString(Strings.StringIndex.CANCEL_RUN_LABEL);
                    Body = Strings.GetString(Strings.StringIndex.CANCEL_RUN_CONFIRM);
                    break;
                case ExitCodes.EULA_DECLINED:
                case ExitCodes.IDENTITY_NOT_CONFIRMED:
                case ExitCodes.DEMO_TERMS_DECLINED:
                case ExitCodes.EXPIRED_OR_OBSOLETE_COLLECTOR:
                case ExitCodes.IMMINENT_COLLECTOR_EXPIRATION:
                case ExitCodes.UPGRADE_COLLECTOR_VERSION:
                case ExitCodes.COLLECTOR_RUN_ABORTED:
                case ExitCodes.NONE:
                default:
                    Title = Strings.GetString(Strings.StringIndex.STOP_RUN_LABEL);
                    Body = Strings.GetString(Strings.StringIndex.STOP_RUN_CONFIRM);
                    break;
            }
        }
    }
}
