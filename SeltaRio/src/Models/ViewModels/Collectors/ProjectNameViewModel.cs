/*
 * Holds the fixed text and back and next commands for the screen where the user names the project.
 */
using SeltaRio.Utility.CustomObjects;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class ProjectNameViewModel
    {
        #region Constants
        #endregion

        #region Enums        
        #endregion

        #region Actions

        #endregion

        #region Constructors
        public ProjectNameViewModel()
        {
        }
        #endregion

        #region Properties
        public string HeaderText { get; set; }
        /// <summary>
        /// True only when DescriptionText is neither null nor empty, so the view can hide the
        /// description block. It is computed on read and the class raises no notices, so
        /// DescriptionText must be set before the view binds.
        /// </summary>
        public bool HasDescription => !string.IsNullOrEmpty(DescriptionText);
        public string DescriptionText { get; set; }
        public string HintText { get; set; }
        public string BackButtonText { get; set; }
        public string NextButtonText { get; set; }

        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }

        #endregion
    }
}
