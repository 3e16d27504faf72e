/*
 * Progress modal for the Active Directory auto-connect pass. A factory returns the modal, and its
 * view model lists one row per server with an overall progress value. Skip and Continue commands
 * let the user drop a server or move on.
 */
using System;
using System.Windows.Input;
using SeltaRio.Controls.Modals;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using DotNetPLog;

namespace SeltaRio.SyvoVel.ADConnectionsProgress
{
    public interface IADConnectionsProgressModalFactory
    {
        IADConnectionsProgressModal Get();
    }

    /// <summary>
    /// Row state is get-only to the view; it changes through ProgressReport, Skip and SetFailed,
    /// and PropertyChanged tells the grid to refresh.
    /// </summary>
    public interface IADConnectionsProgressRowViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        string ServerName { get; }
        int Progress { get; }
        string ProgressLabel { get; }
        string Status { get; }
        ConnectionStatusType ConnectionStatusType { get; }
        IProgress<IProgressDetails> ProgressReport { get; }
        bool IsSkipped { get; }
        event EventHandler SkipRequested;
        void Skip();
        void SetFailed(string errorMessage);
    }

    public interface IADConnectionsProgressViewModel : IModalViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        string Title { get; set; }
        string ServerColumnHeader { get; set; }
        string ProgressColumnHeader { get; set; }
        string StatusColumnHeader { get; set; }
        string SkipServerColumnHeader { get; set; }
        string ContinueButtonText { get; set; }
        int OverallProgress { get; }
        /// <summary>
        /// Read-only flag for whether the automatic connect pass has finished, kept alongside the
        /// read-only OverallProgress.
        /// </summary>
        bool AutoConnectComplete { get; }
        System.Collections.ObjectModel.ObservableCollection<IADConnectionsProgressRowViewModel> Servers { get; }
        ICommand Skip { get; }
        ICommand Continue { get; }
    }
}
