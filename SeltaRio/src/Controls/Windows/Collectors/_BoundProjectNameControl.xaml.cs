/*
 * Keeps the project-name text box from receiving text that ProjectNameHelper.IsValidProjectName
 * rejects, whether it arrives by typing or by pasting. Both constructors hook the paste handler
 * after InitializeComponent, because ProjectNameInput exists only once the XAML has been loaded.
 * Typed input is filtered by the PreviewTextInput handler.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.Controls.Base;
using SeltaRio.SyvoVel.ProjectName;
using SeltaRio.Properties;
using SeltaRio.Utility.Helper;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _BoundProjectNameControl : WizardPanelControl, IProjectNameView
    {
        public _BoundProjectNameControl()
        {
            InitializeComponent();
            DataObject.AddPastingHandler(this.ProjectNameInput, OnPaste);
        }

        public _BoundProjectNameControl(IProjectNameViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            DataObject.AddPastingHandler(this.ProjectNameInput, OnPaste);
        }

        /// <summary>
        /// Validates only the incoming fragment in e.Text, not the combined text the box would end
        /// up holding.
        /// </summary>
        private void ProjectNameInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (this.ProjectNameInput.IsFocused && !IsTextValid(e.Text))
            {
                // Use the Handled flag to suppress the text input
                e.Handled = true;
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Data with no Unicode text form, even after conversion, is not checked here, and the
            // paste goes ahead.
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true)) 
                return;

            string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            if (this.ProjectNameInput.IsFocused && !IsTextValid(text))
            {
                e.CancelCommand();
            }
        }

        private bool IsTextValid(string text)
        {
            return ProjectNameHelper.IsValidProjectName(text);
        }
    }
}
