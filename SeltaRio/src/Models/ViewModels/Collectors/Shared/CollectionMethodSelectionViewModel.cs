/*
 * Holds the labels, notes, button texts and commands for the step that chooses between API and
 * script collection. It also holds flags for whether going back is allowed and whether the
 * unregistered restriction applies.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Shared
{
    public class CollectionMethodSelectionViewModel
    {
        public string HeaderText { get; set; }
        public string ApiCollectionLabel { get; set; }
        public string ApiCollectionNotes { get; set; }
        public string ScriptCollectionLabel { get; set; }
        public string ScriptCollectionNotes { get; set; }
        // Buttons
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        /// <summary>
        /// Controls whether the back button does anything
        /// </summary>
        public bool CanGoBack { get; set; }
        /// <summary>
        /// Controls the behavior of the screen when the unregistered restriction is applied.
        /// </summary>
        public bool UnregisteredRestriction { get; set; }
        /// <summary>
        /// Holds the chosen CollectorMethodOptions. No constructor creates it, so it stays null
        /// until the code that builds this model assigns one.
        /// </summary>
        public NotifyObject<CollectorMethodOptions> RunOption { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
