/*
 * Tracks one server's row in the connection window: its state, percentage, label and status text,
 * each change raised through PropertyChanged for binding. Progress reports arrive through
 * ProgressReport and OnProgressChanged, which move the row from PENDING to IN_PROGRESS and, at
 * 100, to SUCCESS. Skip and SetFailed set end states from outside. The Progress and
 * ConnectionStatusType setters call each other, and their equality checks end that loop. Skip also
 * raises SkipRequested so the owner can cancel the running connection.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using GartaTro.Collector.Common.Interfaces;
using System.ComponentModel;
using DotNetPLog;
using SeltaRio.Utility.Enums;

namespace SeltaRio.SyvoVel.ADConnectionsProgress.Impl
{
    /// <summary>
    /// This is a ViewModel that handles the part of the form that represents the server
    /// name in the left column and the progress in the middle and right columns.
    /// </summary>
    public class ADConnectionsProgressRowViewModel : IADConnectionsProgressRowViewModel
    {
        private int _progress;
        private string _status;
        private ConnectionStatusType _connectionStatusType;
        /// <summary>
        /// Built in the constructor, so Progress&lt;T&gt; captures the synchronization context
        /// current at that moment and posts each report to it; a row constructed on the UI thread
        /// runs OnProgressChanged on the UI thread.
        /// </summary>
        private readonly Progress<IProgressDetails> _progressDetails;

        /// <summary>
        /// ServerName property
        /// </summary>
        public string ServerName { get; }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ViewModel that handles the part of the form that represents the server
        /// name in the left column and the progress in the middle and right columns.
        /// </summary>
        /// <param name="serverName">name of server being connected to</param>
        public ADConnectionsProgressRowViewModel(string serverName)
        {
            ServerName = serverName;
            // Every row starts PENDING at 0 with the pending text, so it counts as unfinished
            // until a report, Skip or SetFailed moves it.
            _connectionStatusType = ConnectionStatusType.PENDING;
            _status = Strings.GetString(Strings.StringIndex.Words_Pending);
            _progress = 0;
            _progressDetails = new Progress<IProgressDetails>(OnProgressChanged);
        }

        /// <summary>
        /// Progress property
        /// </summary>
        public int Progress
        {
            get => _progress;

            private set
            {
                if (_progress != value)
                {
                    _progress = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(ProgressLabel));

                    // Reaching 100 marks success from any state but SKIPPED, so a row skipped part
                    // way keeps its skip text. The SUCCESS branch sets Progress to 100 again, and
                    // the equality check above ends that call without a second notification.
                    if (value == 100 && _connectionStatusType != ConnectionStatusType.SKIPPED)
                        ConnectionStatusType = ConnectionStatusType.SUCCESS;
                }
            }
        }

        /// <summary>
        /// ProgressLabel property
        /// </summary>
        public string ProgressLabel
        {
            get
            {
                // PENDING, SKIPPED and CANCELLED rows show an empty label; a row IN_PROGRESS at 45
                // shows "45%", and a SUCCESS row always shows 100%.
                switch (_connectionStatusType)
                {
                    case ConnectionStatusType.SUCCESS:
                        return "100%";
                    case ConnectionStatusType.IN_PROGRESS:
                        return $"{Progress}%";
                    case ConnectionStatusType.FAILED:
                        return Strings.GetString(Strings.StringIndex.Title_Error);
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Status property
        /// </summary>
        public string Status
        {
            get => _status;

            private set
            {
                if (_status != value)
                {
                    _status = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// ConnectionStatusType property
        /// </summary>
        public ConnectionStatusType ConnectionStatusType
        {
            get => _connectionStatusType;

            private set
            {
                if (_connectionStatusType != value)
                {
                    _connectionStatusType = value;

                    // Only the skip-like states and success write their own text; FAILED leaves
                    // Status for SetFailed to fill, and IN_PROGRESS leaves it for the report
                    // message.
                    switch (value)
                    {
                        case ConnectionStatusType.CANCELLED:
                        case ConnectionStatusType.SKIPPED:
                            Status = Strings.GetString(Strings.StringIndex.Words_Skipped);
                            break;

                        case ConnectionStatusType.SUCCESS:
                            Status = Strings.GetString(Strings.StringIndex.Variable_YouAreAllSet);
                            Progress = 100;
                            break;
                    }

                    // Raised after Status and Progress have been updated, so listeners that read
                    // the state already see the matching text and percentage.
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(ProgressLabel));
                }
            }
        }

        /// <summary>
        /// Happens when skip is pressed
        /// </summary>
        public event EventHandler SkipRequested;

        /// <summary>
        /// ProgressReport property
        /// </summary>
        public IProgress<IProgressDetails> ProgressReport => _progressDetails;

        /// <summary>
        /// IsSkipped property
        /// </summary>
        public bool IsSkipped => _connectionStatusType == ConnectionStatusType.SKIPPED;

        /// <summary>
        /// Marks this row as SKIPPED and signals the in-flight operation to stop
        /// </summary>
        public void Skip()
        {
            // The state is set before the event, so the handler's cancellation and any report
            // arriving later see SKIPPED. Calling Skip twice raises SkipRequested again even
            // though the state does not change.
            ConnectionStatusType = ConnectionStatusType.SKIPPED;
            SkipRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marks the server as failed and sets its error message
        /// </summary>
        /// <param name="errorMessage">message to display in the row's Status column</param>
        public void SetFailed(string errorMessage)
        {
            ConnectionStatusType = ConnectionStatusType.FAILED;
            // Set after the state change, because the FAILED branch of the setter writes no status
            // text of its own.
            Status = errorMessage;
        }

        /// <summary>
        /// Handles the progress changed event
        /// </summary>
        /// <param name="progressDetails">progress details (progress percentage and message) to display</param>
        private void OnProgressChanged(IProgressDetails progressDetails)
        {
            // Null reports are dropped before any field is read.
            if (progressDetails == null)
                return;

            // Don't overwrite a skipped status or its message
            if (_connectionStatusType == ConnectionStatusType.SKIPPED)
                return;

            // Mark the row in-progress as soon as any progress is reported
            if (_connectionStatusType != ConnectionStatusType.IN_PROGRESS && progressDetails.ProgressPercentage > 0)
                ConnectionStatusType = ConnectionStatusType.IN_PROGRESS;

            // A first report of 0 leaves the row PENDING but still updates its message; the cast
            // drops any fractional part of the percentage.
            Progress = (int)progressDetails.ProgressPercentage;

            // Once a report of 100 has switched the row to SUCCESS, the success text set by that
            // switch is kept instead of the report's message.
            if (_connectionStatusType != ConnectionStatusType.SUCCESS)
                Status = progressDetails.Message ?? string.Empty;
        }

        /// <summary>
        /// Notifies the view of a property changed
        /// </summary>
        /// <param name="propertyName">name of the property that changed</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
