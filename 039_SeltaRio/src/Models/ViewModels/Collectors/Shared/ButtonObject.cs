/*
 * Bundles a button's caption, command and disabled flag for binding.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Shared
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
        }

        public string Title { get; set; }
        public ICommand Command { get; set; }
        public NotifyObject<bool> IsDisabled { get; set; }
    }
}
