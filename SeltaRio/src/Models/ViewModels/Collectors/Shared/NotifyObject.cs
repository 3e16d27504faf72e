/*
 * Wraps one value so that a binding to Value sees every assignment, giving plain screen models
 * single observable fields without their own change plumbing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SeltaRio.Utility.CustomObjects
{
    public class NotifyObject<TObject> : INotifyPropertyChanged, IDisposable
    {
        public TObject Value
        {
            get => _value;
            // Raises PropertyChanged with "Value" on every set, even when the value is unchanged.
            set
            {
                _value = value;
                NotifyPropertyChanged();
                OnValueChanged();
            }
        }

        private TObject _value;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Drops all subscribers by clearing the event, so later sets of Value notify no one.
        /// </summary>
        public void Dispose()
        {
            PropertyChanged = null;
        }

        /// <summary>
        /// Called after each set of Value, once the "Value" change is raised.
        /// </summary>
        protected virtual void OnValueChanged()
        {
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
