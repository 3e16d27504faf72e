/*
 * Lets XAML attach a command to a TextBox that runs whenever the box loses focus. Assigning
 * LostFocusCommand subscribes a shared static handler to LostFocus. That handler passes either the
 * attached parameter or, when the parameter is null, the box's Text to the command, and runs it
 * only after CanExecute agrees.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace SeltaRio.Controls.Behaviors
{
    public static class TextBoxLostFocusBehavior
    {
        public static readonly DependencyProperty LostFocusCommandProperty =
            DependencyProperty.RegisterAttached(
                "LostFocusCommand",
                typeof(ICommand),
                typeof(TextBoxLostFocusBehavior),
                new FrameworkPropertyMetadata(OnLostFocusCommandChanged));

        /// <summary>
        /// This optional parameter overrides the default argument; when unset, the handler sends
        /// the text as the box held it when focus left.
        /// </summary>
        public static readonly DependencyProperty LostFocusCommandParameterProperty =
            DependencyProperty.RegisterAttached(
                "LostFocusCommandParameter",
                typeof(object),
                typeof(TextBoxLostFocusBehavior));

        public static ICommand GetLostFocusCommand(TextBox textBox)
            => (ICommand)textBox.GetValue(LostFocusCommandProperty);

        public static void SetLostFocusCommand(
            TextBox textBox, ICommand value)
            => textBox.SetValue(LostFocusCommandProperty, value);

        public static object GetLostFocusCommandParameter(TextBox textBox)
            => textBox.GetValue(LostFocusCommandParameterProperty);

        public static void SetLostFocusCommandParameter(TextBox textBox, object value)
            => textBox.SetValue(LostFocusCommandParameterProperty, value);

        /// <summary>
        /// Unsubscribing before subscribing keeps exactly one handler per box however often the
        /// command changes. A null or non-command value leaves the box unhooked, and non-TextBox
        /// targets are skipped.
        /// </summary>
        private static void OnLostFocusCommandChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArguments)
        {
            if (!(dependencyObject is TextBox textBox))
                return;

            textBox.LostFocus -= TextBox_LostFocus;

            if (eventArguments.NewValue is ICommand)
            {
                textBox.LostFocus += TextBox_LostFocus;
            }
        }

        private static void TextBox_LostFocus(object sender, RoutedEventArgs eventArguments)
        {
            if (!(sender is TextBox textBox))
                return;

            // The command is looked up on every LostFocus, so it always uses the current property
            // value rather than the one present when the handler was attached.
            var command = GetLostFocusCommand(textBox);

            if (command == null)
                return;

            var parameter = GetLostFocusCommandParameter(textBox) ?? textBox.Text;

            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
