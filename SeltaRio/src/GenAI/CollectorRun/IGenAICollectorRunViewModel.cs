/*
 * Panel shown while a capture runs. It holds a Targets list of per-target rows, the run name and
 * start time, and time remaining both as a TimeSpan field and as a progress-bar string. It also
 * has counts of connections, servers, disk nodes and GPUs, an overall progress value and a Stop
 * command. Column headers and other labels are settable strings.
 */
using SeltaRio.GenAI.ServerDiscovery;
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.GenAI.CollectorRun
{
    public interface IGenAICollectorRunViewModel : INotifyPropertyChanged, IWizardPanelViewModel
    {

        #region Fields

        /// <summary>
        /// Each row is an IGenAITargetViewModel that raises PropertyChanged, so a single row can
        /// update without rebuilding the collection.
        /// </summary>
        public ObservableCollection<IGenAITargetViewModel> Targets { get; set; }
        
        public ICommand Stop { get; set; }         

        public StringField CollectorRunName { get; set; }

        public Field<DateTime> StartTime { get; set; }

        public StringField StandardCollection { get; set; }
        
        /// <summary>
        /// Time remaining appears twice: as text for the progress bar and as the TimeSpan field
        /// below.
        /// </summary>
        public StringField TimeRemainingProgressBar { get; set; }

        public Field<TimeSpan> TimeRemaining { get; set; }

        public Field<int> RemoteAndLocalConnections { get; set; }

        public Field<int> ServerCount { get; set; }

        public Field<int> DiskNodes { get; set; }

        public Field<int> GpuCount { get; set; }

        /// <summary>
        /// A plain double rather than a Field; this contract does not fix its range.
        /// </summary>
        public double PrimaryCollectionProgress { get; set; }

        /// <summary>
        /// Whether to show capture targets
        /// </summary>
        public bool ShowTargetList { get; set; }

        #endregion


        #region Labels

        public string StopButtonText { get; set; }

        public string StandardCollectionLabel { get; set; }

        public string TimeRemainingLabel { get; set; }

        /// <summary>
        /// Header text for target name col
        /// </summary>
        public string TargetColumnHeader { get; set; }

        /// <summary>
        /// Header text for status col
        /// </summary>
        public string StatusColumnHeader { get; set; }

        /// <summary>
        /// Header text for server count col
        /// </summary>
        public string ServersColumnHeader { get; set; }

        /// <summary>
        /// Header text for disk count col
        /// </summary>
        public string DisksColumnHeader { get; set; }

        /// <summary>
        /// Header text for gpu count col
        /// </summary>
        public string GpuCountColumnHeader { get; set; }

        public string Hint { get; set; }

        #endregion
    }
}
