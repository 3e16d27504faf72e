/*
 * Exposes what a finished collection run shows: name and timing fields, result messages, and guest
 * VM performance state with a scanned VM count. It also holds a label and command pair for each of
 * the main menu and quit buttons. Implementers raise property change notifications and are
 * disposable wizard panels.
 */
using SeltaRio.Interfaces.Wizard;
using DotNetPLog;
using SeltaRio.Models.Classes;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Resources.Finals;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRunCompleted
{
    public interface ICollectorRunCompletedViewModel : INotifyPropertyChanged, IWizardPanelViewModel, IDisposable
    {
        StringField CollectorRunName { get; set; }

        Field<DateTime> StartTime { get; set; }

        Field<DateTime> ProjectedEndTime { get; set; }

        Field<TimeSpan> Duration { get; set; }

        string Message { get; set; }
        string CompletedMessage { get; set; }

        string GoToMainMenuButtonText { get; set; }
        string QuitButtonText { get; set; }

        ICommand GoToMainMenuButtonAction { get; set; }
        ICommand QuitButtonAction { get; set; }

        Field<bool> IsGuestVMPerfEnabled { get; set; }
        Field<bool> IsToggleVMOn { get; set; }


        Field<TimeSpan> TimeElapsed { get; set; }

        Field<long> VMsScanned { get; set; }
    }
}
