using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SeltaRio.Utility.CustomObjects
{
    /// <summary>
    /// Base of view models that raise PropertyChanged for their own properties.
    /// </summary>
    public class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
