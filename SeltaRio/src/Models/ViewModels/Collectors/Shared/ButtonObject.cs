/*
 * Bundles a button's caption, command and disabled flag for binding.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SeltaRio.Models.Commands;

namespace SeltaRio.Utility.CustomObjects
{
    public class ButtonObject
    {
        /// <summary>
        /// The parameterless form chains with false, so both constructors create IsDisabled and a
        /// default button starts enabled.
        /// </summary>
        public ButtonObject() : this(false)
        {
        }

        public ButtonObject(bool disabled)
        {
            IsDisabled = new NotifyObject<bool>
            {
                Value = disabled
            };
            UpdatableText = new NotifyObject<string>();
            Visibility = new NotifyObject<Visibility> { Value = System.Windows.Visibility.Visible };
        }

        public ButtonObject(Action<object> execute) : this(execute, null)
        {
        }

        public ButtonObject(Action<object> execute, Predicate<object> canExecute) : this(false)
        {
            SetCommand(execute, canExecute);
        }

        /// <summary>
        /// Replaces Command with one that runs execute, enabled while canExecute (when given) holds.
        /// </summary>
        public void SetCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            Command = new RelayCommand(canExecute, execute);
        }

        /// <summary>
        /// The typed form: the command's parameter is handed to execute (and canExecute) as T.
        /// </summary>
        public void SetCommand<T, TCanExecute>(Action<T> execute, Predicate<TCanExecute> canExecute = null)
        {
            Command = new RelayCommand(canExecute == null ? null : (Predicate<object>)(o => canExecute((TCanExecute)o)), o => execute((T)o));
        }

        public string Title { get; set; }
        public string Text { get; set; }
        public string Name { get; set; }
        public ICommand Command { get; set; }
        public NotifyObject<bool> IsDisabled { get; set; }
        public NotifyObject<string> UpdatableText { get; set; }
        public NotifyObject<Visibility> Visibility { get; set; }
    }
}
