/*
 * A labelled SecureString value for form binding. Each instance starts with its own empty
 * SecureString, so Value is non-null until a caller assigns null. The static SecureDummyValue is
 * built from the fixed DummyValue string on first read and then shared by every caller.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SeltaRio.Models.Classes;
using SeltaRio.Utility;
using System.Security;
using SeltaRio.Utility.Classes;

namespace SeltaRio.Models.Classes
{
    /// <summary>
    /// Field behavior
    /// </summary>
    public class SecureStringField : INotifyPropertyChanged
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public SecureStringField()
        {
            // Created here so that readers and bindings never see null on a newly built field.
            _value = new SecureString();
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

                NotifyPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Value property
        /// </summary>
        private SecureString _value;

        /// <summary>
        /// Value property. Gets or sets the _value member variable
        /// </summary>
        public SecureString Value
        {
            get { return _value; }
            set
            {
                _value = value;

                // Raised on every assignment, even when the same SecureString instance is assigned
                // again.
                NotifyPropertyChanged("Value");
            }
        }

        /// <summary>
        /// DummyValue Property
        /// </summary>
        private static string _dummyValue = "Password1";
        public static string DummyValue
        {
            get { return _dummyValue; }
        }

        /// <summary>
        /// SecureDummyValue property
        /// </summary>
        private static SecureString _secureDummyValue;

        /// <summary>
        /// SecureDummyValue property. Gets or sets the _secureDummyValue member variable
        /// </summary>
        public static SecureString SecureDummyValue
        {
            get
            {
                // Built once on first read, after which every caller gets this same instance, so
                // disposing or changing it affects all later readers.
                if (_secureDummyValue == null)
                    _secureDummyValue = SecureStringHelper.GetSecureString(DummyValue);

                return _secureDummyValue;
            }
        }

        /// <summary>
        /// Notifies the view of a property change
        /// </summary>
        /// <param name="propertyName">name of property being changed</param>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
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
