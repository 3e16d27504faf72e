using System;

namespace SeltaRio.Utility.CustomObjects
{
    /// <summary>
    /// One option of a radio group: its text, note, group and the value it stands for.
    /// </summary>
    public class RadioButtonObject<T> : ButtonObject
    {
        public RadioButtonObject()
        {
            IsSelected = new NotifyObject<bool>();
            IsVisible = new NotifyObject<bool> { Value = true };
        }

        public RadioButtonObject(Action<object> execute) : this()
        {
            SetCommand(execute);
        }

        public string Note { get; set; }
        public string Group { get; set; }
        public T Value { get; set; }
        public NotifyObject<bool> IsSelected { get; set; }
        public NotifyObject<bool> IsVisible { get; set; }
    }
}
