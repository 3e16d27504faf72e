using SeltaRio.Models.ViewModels.CustomControls;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SeltaRio.Controls.CustomControls
{
    /// <summary>
    /// Interaction logic for NumberCounter.xaml
    /// </summary>
    public partial class NumberCounter : UserControl
    {
        /// <summary>
        /// Matches any non-digit run, so minus signs, decimal points and spaces are rejected. An
        /// empty string has no match and passes.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9]+");
       
        /// <summary>
        /// Constructor
        /// </summary>
        public NumberCounter()
        {
            InitializeComponent();

            // create action to handle minus button
            ButtonObject btnMinus = new ButtonObject();
            btnMinus.SetCommand((x) => ChangeNum(false));

            // create action to handle plus button
            ButtonObject btnPlus = new ButtonObject();
            btnPlus.SetCommand((x) => ChangeNum(true));

            // add button action
            this.MinusButton.Command = btnMinus.Command;
            this.PlusButton.Command = btnPlus.Command;

            // set up paste check
            DataObject.AddPastingHandler(this.Counter, this.OnPaste);
        }

        #region Event Handlers

        /// <summary>
        /// Action for when plus/minus buttons are pressed
        /// </summary>
        /// <param name="increase">Serves as a flag to tell if this should increase or decrease the number</param>
        private void ChangeNum(bool increase)
        {
            NumberCounterViewModel viewModel = (NumberCounterViewModel)this.DataContext;
            // Text that does not fit an int (empty, or digits past its range) is not stepped;
            // leaving the box clamps it first.
            if (!int.TryParse(viewModel.CurrentNum.Value, out int num))
            {
                return;
            }
            int calculatedNum;
            switch (viewModel.StepModifier)
            {
                case StepModifier.MultDiv:
                    // Integer division truncates: with Step 2, 7 goes up to 14 and down to 3.
                    calculatedNum = (increase) ? num * viewModel.Step : num / viewModel.Step;
                    break;
                case StepModifier.AddSub:
                default:
                    calculatedNum = (increase) ? num + viewModel.Step : num - viewModel.Step;
                    break;
            }

            // An out-of-range result is dropped, not clamped: with maximum 10 and Step 2, 9 stays
            // 9.
            if (calculatedNum >= viewModel.MinimumNum && calculatedNum <= viewModel.MaximumNum)
            {
                viewModel.CurrentNum.Value = calculatedNum.ToString();
            }
        }

        /// <summary>
        /// Function to filter out non-integer values from a user when typing
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Text filter for non-integers
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        /// <summary>
        /// Function to set the default number if the user did not specify one
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            NumberCounterViewModel viewModel = (NumberCounterViewModel)this.DataContext;
            if (string.IsNullOrWhiteSpace(this.Counter.Text))
            {
                // Setting Text pushes the default back through the CurrentNum binding.
                this.Counter.Text = viewModel.DefaultNum.ToString();
            }
            else
            {
                // Typed values are clamped here, unlike button steps, which are ignored when out
                // of range. The box takes digits only, so text that does not parse as a long is
                // past its range and, like any value past the int range, clamps to the maximum.
                long num = long.TryParse(this.Counter.Text, out long typed) ? typed : long.MaxValue;
                if (num < viewModel.MinimumNum)
                {
                    this.Counter.Text = viewModel.MinimumNum.ToString();
                }
                else if (num > viewModel.MaximumNum)
                {
                    this.Counter.Text = viewModel.MaximumNum.ToString();
                }
            }
        }

        /// <summary>
        /// Function to reset number counter to default value when binding changes
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A context that is null or of another type (for example on removal) has nothing to
            // reset.
            if (!(this.DataContext is NumberCounterViewModel viewModel))
            {
                return;
            }
            // Each newly bound view model starts at its DefaultNum, replacing its current value.
            viewModel.CurrentNum.Value = viewModel.DefaultNum.ToString();
        }

        /// <summary>
        /// Function to ensure no non-integer values are pasted into the textbox
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // make sure value is text
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                // Non-text data such as files or images is refused outright.
                e.Handled = true;
                e.CancelCommand();
                return;
            }

            // check regex if there's text
            string contentAsText = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            // The whole pasted string must be digits; "12a" is refused entirely, not filtered.
            if (!IsTextAllowed(contentAsText))
            {
                e.Handled = true;
                e.CancelCommand();
                return;
            }
        }

        #endregion
    }
}
