/*
 * Holds the content of a modal that lists Active Directory servers in an observable collection,
 * with a title, notes, four column headers, OK button text, and Retry and OK commands that callers
 * assign.
 */
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Models.ViewModels.Entities;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.ConnectViaADViewModels
{
    public class ADConnectionErrorsViewModel : IConnectionViewModelModal
    {
        public string Title { get; set; }
        public string Notes { get; set; }
        public string ServerColumnHeader { get; set; }
        public string ProgressColumnHeader { get; set; }
        public string StatusColumnHeader { get; set; }
        public string RetryColumnHeader { get; set; }


        #region IConnectionViewModel

        /// <summary>
        /// These three members exist only to satisfy IConnectionViewModelModal: Progress always
        /// reads 0, the two text members always read empty, and every assignment is discarded.
        /// </summary>
        public int Progress { get => 0; set { } }
        public string ConnectingText { get => ""; set { } }
        public string Status { get => ""; set { } }

        #endregion

        public ObservableCollection<ActiveDirectoryScanResultConnectionViewModel> Servers { get; set; }
        public string OkButtonText { get; set; }

        public ICommand Retry { get; set; }
        public ICommand OK { get; set; }
    }
}
