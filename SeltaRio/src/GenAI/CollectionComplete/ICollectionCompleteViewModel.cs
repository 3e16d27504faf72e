/*
 * Final panel after a capture run: the run name, start time and elapsed time, a message and a
 * completed message, and labelled commands for returning to the main menu or quitting.
 */
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.GenAI.CollectionComplete
{
    public interface ICollectionCompleteViewModel : INotifyPropertyChanged, IWizardPanelViewModel
    {
        /// <summary>
        /// The run name and times are Field wrappers, not plain values, as on the collector-run
        /// view model.
        /// </summary>
        public StringField CollectorRunName { get; set; }

        public Field<DateTime> StartTime { get; set; }

        public Field<TimeSpan> TimeElapsed { get; set; }

        #region Properties

        public string Message { get; set; }

        public string CompletedMessage { get; set;}

        public string GoToMainMenuButtonText { get; set; }

        public string QuitButtonText { get; set; }

        #endregion

        #region Commands

        public ICommand GoToMainMenuButtonAction { get; set; }        

        public ICommand QuitButtonAction { get; set; }

        #endregion
    }
}
