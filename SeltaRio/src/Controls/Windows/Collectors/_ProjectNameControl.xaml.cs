/*
 * A wizard panel for entering a project name that rejects any typed or pasted text that
 * ProjectNameHelper does not accept. Both constructors attach the paste handler after
 * InitializeComponent, because the txxProjectName box exists only once the XAML has loaded.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels;
using SeltaRio.SyvoVel.ProjectName;
using SeltaRio.Utility.Helper;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace SeltaRio.Controls.Windows.Collectors
{
    /// <summary>
    /// Interaction logic for _ProjectNameControl.xaml
    /// </summary>
    public partial class _ProjectNameControl : WizardPanelControl, IProjectNameView
    {
        public _ProjectNameControl()
        {
            InitializeComponent();

            System.Windows.DataObject.AddPastingHandler(txxProjectName, OnPaste);

        }

        public _ProjectNameControl(IProjectNameViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            System.Windows.DataObject.AddPastingHandler(txxProjectName, OnPaste);
        }

        private void txxProjectName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the newly typed characters are checked, not the box's resulting contents;
            // marking the event handled drops them before they reach the box.
            if (txxProjectName.IsFocused && !IsTextValid(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Pastes with no Unicode text are let through unchecked.
            if (e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
                // Cancelling aborts the entire paste rather than inserting only the valid part.
                if (txxProjectName.IsFocused && !IsTextValid(text))
                    e.CancelCommand();
            }
        }

        private bool IsTextValid(string text)
        {

            return ProjectNameHelper.IsValidProjectName(text);
        }
    }
}
