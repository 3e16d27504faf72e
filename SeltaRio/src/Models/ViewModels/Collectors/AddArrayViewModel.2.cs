/*
 * Holds the text and commands a view binds to for collecting array entries: address, user name and
 * password inputs, an add button, a list header with empty-list text, and cancel and next
 * navigation. It has no logic, so whoever creates it supplies every string and command.
 */
using System.Windows.Input;
using SeltaRio.Models.Classes;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class AddArrayViewModel
    {
        public string ParagraphOneText { get; set; }
        public string InputHeaderText { get; set; }
        public StringField Address { get; set; }
        public StringField UserName { get; set; }
        /// <summary>
        /// Password is typed SecureStringField, while Address and UserName use StringField.
        /// </summary>
        public SecureStringField Password { get; set; }
        public string AddArrayButtonText { get; set; }
        public string ArrayListHeaderText { get; set; }
        /// <summary>
        /// Nothing in this class decides when this text appears; it only carries the string.
        /// </summary>
        public string EmptyArrayListText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public ICommand AddArrayButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
