/*
 * Filters what can enter the txxProjectName text box, using the same ProjectNameHelper rule as the
 * project-name collector. Typing is screened in PreviewTextInput, and pasting goes through the
 * handler the constructor registers once InitializeComponent has built the box.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.Controls.Base;
using SeltaRio.Properties;
using SeltaRio.Utility.Helper;

namespace SeltaRio.Controls.Windows.MainMenu.Tabs
{
    /// <summary>
    /// Interaction logic for _UploadSelectSiokitControl.xaml
    /// </summary>
    public partial class _UploadSelectSiokitControl : WizardPanelControl
    {
        public _UploadSelectSiokitControl()
        {
            InitializeComponent();
            DataObject.AddPastingHandler(this.txxProjectName, OnPaste);
        }

        private void txxProjectName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled stops the typed characters from reaching the box.
            if (this.txxProjectName.IsFocused && !IsTextValid(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
                return;

            string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            // Text is only checked while the box has focus, and a rejected paste is cancelled
            // whole, so none of it is inserted.
            if (this.txxProjectName.IsFocused && !IsTextValid(text))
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
