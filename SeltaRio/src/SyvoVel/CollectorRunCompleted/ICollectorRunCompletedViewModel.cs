/*
 * Backs the wizard panel shown after a collection run ends. It shows the run name, start and
 * projected end times, duration and elapsed time, messages, guest VM settings and the scanned VM
 * count, and offers commands to return to the main menu or quit. Several fields repeat those of
 * the running panel so both panels can describe the same run.
 */
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.CollectorRunCompleted
{
    public interface ICollectorRunCompletedViewModel :
        INotifyPropertyChanged,
        IWizardPanelViewModel,
        IDisposable
    {
        StringField CollectorRunName { get; set; }
        Field<DateTime> StartTime { get; set; }
        Field<DateTime> ProjectedEndTime { get; set; }

        /// <summary>
        /// Gets or sets the time elapsed while running a collection job.
        /// </summary>
        Field<TimeSpan> Duration { get; set; }
        /// <summary>
        /// Plain strings, unlike the Field-wrapped run values above, so their updates depend on
        /// PropertyChanged being raised.
        /// </summary>
        string Message { get; set; }
        string CompletedMessage { get; set; }
        string GoToMainMenuButtonText { get; set; }
        string QuitButtonText { get; set; }

        /// <summary>
        /// Gets or sets the go to main menu button action.
        /// </summary>
        ICommand GoToMainMenuButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the quit button action.
        /// </summary>
        ICommand QuitButtonAction { get; set; }

        Field<bool> IsGuestVMPerfEnabled { get; set; }
        Field<Boolean> IsToggleVMOn { get; set; }

        /// <summary>
        /// Gets or sets the total time elapsed from start time to current time
        /// </summary>
        Field<TimeSpan> TimeElapsed { get; set; }

        Field<Int64> VMsScanned { get; set; }
    }
}
