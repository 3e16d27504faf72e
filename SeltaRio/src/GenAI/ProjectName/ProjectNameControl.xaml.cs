/*
 * Filters what can be typed or pasted into the project name text box. Typed text arrives through
 * PreviewTextInput and pasted text through a pasting handler; both go through
 * ProjectNameHelper.IsValidProjectName. Only the incoming fragment is checked, not the whole
 * resulting text, and only while the box has focus. Rejected input is dropped, either by marking
 * the event handled or by cancelling the paste.
 */
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Utility.Helper;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.GenAI.ProjectName
{
    /// <summary>
    /// Interaction logic for ProjectNameControl.xaml
    /// </summary>
    public partial class ProjectNameControl : WizardPanelControl, IProjectNameView
    {
        public ProjectNameControl() : base()
        {
            InitializeComponent();

            // Registered after InitializeComponent because txxProjectName exists only once the
            // XAML has been loaded.
            DataObject.AddPastingHandler(this.txxProjectName, OnPaste);
        }

        public ProjectNameControl(IProjectNameViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();

            DataObject.AddPastingHandler(this.txxProjectName, OnPaste);
        }

        private void txxProjectName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (this.txxProjectName.IsFocused && !IsTextValid(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // A paste with no Unicode text skips the check and goes ahead unchanged.
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true)) return;
            var dataObject = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            if (this.txxProjectName.IsFocused && !IsTextValid(dataObject))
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
