/*
 * View model of the success window that closes the older server flow (V1): SuccessWindowService
 * fills it once the run is over, and SuccessWindow binds to it.
 */
using SeltaRio.Models.Classes;
using System;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels
{
    public class SuccessWindowViewModel
    {
        public StringField CollectorRunName { get; set; }
        public Field<DateTime> StartTime { get; set; }
        public Field<DateTime> ProjectedEndTime { get; set; }
        public Field<TimeSpan> Duration { get; set; }
        public Field<TimeSpan> TimeElapsed { get; set; }
        public string Message { get; set; }
        public string CompletedMessage { get; set; }
        public string GoToMainMenuButtonText { get; set; }
        public string QuitButtonText { get; set; }
        public Field<bool> IsGuestVMPerfEnabled { get; set; }
        public Field<bool> IsToggleVMOn { get; set; }
        public Field<long> VMsScanned { get; set; }
        public ICommand GoToMainMenuButtonAction { get; set; }
        public ICommand QuitButtonAction { get; set; }
    }
}
