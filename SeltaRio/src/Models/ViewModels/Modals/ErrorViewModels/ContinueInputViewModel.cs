/*
 * Models a yes/no dialog whose buttons each pair a caption with a command. ButtonObject, defined
 * here, is that pairing. Continue is a plain settable flag.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.ErrorViewModels
{
    public class ContinueInputViewModel
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public ButtonObject YesButton { get; set; }
        public ButtonObject NoButton { get; set; }
        public bool Continue { get; set; }
    }

    public class ButtonObject
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
    }
}
