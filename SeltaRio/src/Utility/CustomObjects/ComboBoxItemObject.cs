namespace SeltaRio.Utility.CustomObjects
{
    /// <summary>
    /// One entry of a drop-down: the text shown and the value it stands for.
    /// </summary>
    public class ComboBoxItemObject<T>
    {
        public ComboBoxItemObject(string text, T value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public T Value { get; set; }

        public override string ToString() => Text;
    }
}
