/*
 * Lets XAML attach a command to a TextBox that runs each time the box receives focus. Setting
 * GotFocusCommand subscribes one shared static handler to the box's GotFocus event. When focus
 * arrives, the handler reads the command and its parameter, falling back to the box's Text. It
 * runs the command only if CanExecute allows it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace SeltaRio.Controls.Behaviors
{
    public static class TextBoxGotFocusBehavior
    {
        /// <summary>
        /// The change callback in the metadata is what hooks or unhooks the GotFocus handler
        /// whenever this property is set.
        /// </summary>
        public static readonly DependencyProperty GotFocusCommandProperty =
            DependencyProperty.RegisterAttached(
                "GotFocusCommand",
                typeof(ICommand),
                typeof(TextBoxGotFocusBehavior),
                new FrameworkPropertyMetadata(OnGotFocusCommandChanged));

        /// <summary>
        /// This parameter is optional. When it is null, the box's current text is passed to the
        /// command instead.
        /// </summary>
        public static readonly DependencyProperty GotFocusCommandParameterProperty =
            DependencyProperty.RegisterAttached(
                "GotFocusCommandParameter",
                typeof(object),
                typeof(TextBoxGotFocusBehavior));

        public static ICommand GetGotFocusCommand(TextBox textBox)
            => (ICommand)textBox.GetValue(GotFocusCommandProperty);

        public static void SetGotFocusCommand(
            TextBox textBox, ICommand value)
            => textBox.SetValue(GotFocusCommandProperty, value);

        public static object GetGotFocusCommandParameter(TextBox textBox)
            => textBox.GetValue(GotFocusCommandParameterProperty);

        public static void SetGotFocusCommandParameter(TextBox textBox, object value)
            => textBox.SetValue(GotFocusCommandParameterProperty, value);

        /// <summary>
        /// Removing the handler first means reassigning a command never subscribes twice. Setting
        /// the property to null leaves it unsubscribed, and elements that are not TextBoxes are
        /// ignored.
        /// </summary>
        private static void OnGotFocusCommandChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArguments)
        {
            if (!(dependencyObject is TextBox textBox))
                return;

            textBox.GotFocus -= TextBox_GotFocus;

            if (eventArguments.NewValue is ICommand)
            {
                textBox.GotFocus += TextBox_GotFocus;
            }
        }

        private static void TextBox_GotFocus(object sender, RoutedEventArgs eventArguments)
        {
            if (!(sender is TextBox textBox))
                return;

            // The command is read at event time, so the one subscription follows later changes to
            // the property.
            var command = GetGotFocusCommand(textBox);

            if (command == null)
                return;

            // For example, with no parameter set and the text "srv01", the command receives
            // "srv01".
            var parameter = GetGotFocusCommandParameter(textBox) ?? textBox.Text;

            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
