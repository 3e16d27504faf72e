namespace SeltaRio.Utility.CustomObjects
{
    /// <summary>
    /// A check box for binding: its text and whether it is ticked.
    /// </summary>
    public class CheckBoxObject
    {
        public CheckBoxObject()
        {
            Text = new NotifyObject<string>();
            IsSelected = new NotifyObject<bool>();
        }

        public NotifyObject<string> Text { get; set; }
        public NotifyObject<bool> IsSelected { get; set; }
    }
}
