/*
 * Models a dialog listing warnings. The parameterless constructor fills a default title and
 * description and builds Quit and OK buttons. Both button actions raise OnRequestClose with this
 * model as sender, so either button asks the host to close the dialog, and the host must subscribe
 * before a button is pressed. Each WarningFacilityDisplayWarnings entry starts collapsed and
 * toggles its own IsExpanded flag through ExpandWarning.
 */
using SeltaRio.Utility.CustomObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SeltaRio.Models.ViewModels.Modals.WarningFacility
{
    public class WarningFacilityDisplayViewModel
    {

        public event EventHandler OnRequestClose;

        public string Title { get; set; }
        public string Description { get; set; }


        /// <summary>
        /// Neither constructor creates this collection, so it stays null until the caller assigns
        /// one.
        /// </summary>
        public ObservableCollection<WarningFacilityDisplayWarnings> Warnings { get; set; }

        public ButtonObject QuitButton { get; set; }
        public ButtonObject OkButton { get; set; }

        public WarningFacilityDisplayViewModel()
        {
            Title = "Collection Warnings";
            Description = "Your collection has been completed, please note the following warnings.";

            QuitButton = new ButtonObject((x) =>
            {
                OnRequestClose(this, new EventArgs());
            }
            );

            OkButton = new ButtonObject((x) =>
            {
                OnRequestClose(this, new EventArgs());
            })
            { Text = "OK" };

        }

        public WarningFacilityDisplayViewModel(List<object> objects) : this() 
        { 
        
        }

        private void OpenFile(string path)
        {

        }

        private void OpenUrl(string url)
        {

        }

       
    }

    public class WarningFacilityDisplayWarnings
    {
        public WarningFacilityDisplayWarnings()
        {
            IsExpanded = new NotifyObject<bool> { Value = false};           

            // Each press flips IsExpanded, so an odd number of presses leaves the entry expanded.
            ExpandWarning = new ButtonObject((x) =>
            {
                IsExpanded.Value = !IsExpanded.Value;
            });
        }
        public string Title { get; set; }
        public long WarningsCount { get; set; }
        public ButtonObject ExpandWarning { get; set; }
        public NotifyObject<bool> IsExpanded { get; set; }
        public ButtonObject OpenFile { get; set; }
        public ButtonObject OpenLink { get; set; }
        public bool HasKbLink { get; set; }
        public string WarningMessage { get; set; }

    }
}
