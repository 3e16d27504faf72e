/*
 * Project-name wizard panel. The user enters ProjectName, surrounded by title, header,
 * description, hint and support-link text, with back, next and cancel commands that each have a
 * label.
 */
using SeltaRio.Models.ViewModels;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.GenAI.ProjectName
{
    public interface IProjectNameViewModel : IWizardPanelViewModel, INotifyPropertyChanged
    {
        #region Commands

        public ICommand BackButtonAction { get; set; }

        public ICommand NextButtonAction { get; set; }        

        public ICommand CancelButtonAction { get; set; }

        #endregion

        #region Properties

        public string Title { get; set; }

        public string SupportLinkText { get; set;}

        public string HeaderText { get; set; }

        public string DescriptionText { get; set; }

        /// <summary>
        /// Get-only, so the view can read whether to show the description but cannot change it.
        /// </summary>
        public bool HasDescription { get; }

        public string HintText { get; set; }

        public string ProjectName { get; set; }

        public string BackButtonText { get; set; }

        public string NextButtonText { get; set; }        

        public string CancelButtonText { get; set;}

        #endregion


    }
}
