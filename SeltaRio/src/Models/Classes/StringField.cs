/*
 * A labelled string value for form binding; unlike Field<T>, its Value starts null and may be set
 * to null. Both setters notify on every assignment, including unchanged values.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SeltaRio.Models.Classes
{
    /// <summary>
    /// Field behavior
    /// </summary>
    public class StringField : INotifyPropertyChanged
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public StringField()
        {

        }

        /// <summary>
        /// Label property
        /// </summary>
        private string _label;

        /// <summary>
        /// Label property. Gets or sets the _label member variable
        /// </summary>
        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;

                // The literal names here must match the property names, or bound views stop
                // updating.
                NotifyPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Value property
        /// </summary>
        private string _value;

        /// <summary>
        /// Value property. Gets or sets the _value member variable
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;

                NotifyPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Notifies the view of a property change
        /// </summary>
        /// <param name="propertyName">name of property being changed</param>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// event for notification of a property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
