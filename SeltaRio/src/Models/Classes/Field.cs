/*
 * A labelled value for form binding, limited to value types, so Value is never null and starts at
 * the type's default, such as 0 or false. Both setters raise PropertyChanged on every assignment,
 * even when the new value equals the old one.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SeltaRio.Models.Classes;
using SeltaRio.Utility;
using System.Security;
using SeltaRio.Utility.Classes;
using DotNetPLog;
using SeltaRio.Controls.Modals;
using SeltaRio.Utility.Enums;
using System.Windows;

namespace SeltaRio.Models.Classes
{
    /// <summary>
    /// Field behavior
    /// </summary>
    public class Field<T> : INotifyPropertyChanged where T : struct
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public Field()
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

                // The property name is passed as a literal, so renaming the property also means
                // changing this string, or bindings stop updating.
                NotifyPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Value property
        /// </summary>
        private T _value;

        /// <summary>
        /// Value property. Gets or sets the _value member variable
        /// </summary>
        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;

                // No equality check is made, so assigning the same value still notifies listeners.
                NotifyPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Notifies the view of a property change
        /// </summary>
        /// <param name="propertyName">name of property being changed</param>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            // With no subscribers nothing is raised and the call does nothing.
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
