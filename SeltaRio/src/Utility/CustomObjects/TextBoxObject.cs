using System.ComponentModel;
using System.Windows;

namespace SeltaRio.Utility.CustomObjects
{
    /// <summary>
    /// A text field for binding: its title, content, hint and examples, with error and state flags.
    /// </summary>
    public class TextBoxObject : INotifyPropertyChanged
    {
        private string _content;

        public TextBoxObject()
        {
            AllowMultiLine = new NotifyObject<bool>();
            IsReadOnly = new NotifyObject<bool>();
            HasError = new NotifyObject<bool>();
            HasContent = new NotifyObject<bool>();
            ErrorMessage = new NotifyObject<string>();
            Visibility = new NotifyObject<Visibility> { Value = System.Windows.Visibility.Visible };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; set; }
        public string Hint { get; set; }
        public string Examples { get; set; }

        /// <summary>
        /// The typed text; HasContent follows it.
        /// </summary>
        public string Content
        {
            get => _content;
            set
            {
                _content = value;
                HasContent.Value = !string.IsNullOrEmpty(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Content)));
            }
        }

        public NotifyObject<bool> AllowMultiLine { get; set; }
        public NotifyObject<bool> IsReadOnly { get; set; }
        public NotifyObject<bool> HasError { get; set; }
        public NotifyObject<bool> HasContent { get; set; }
        public NotifyObject<string> ErrorMessage { get; set; }
        public NotifyObject<Visibility> Visibility { get; set; }
    }
}
