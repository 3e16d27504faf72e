/*
 * The cloud connection step, used by AWSConnectionService, AzureConnectionService and their
 * controllers. It holds the labels and entered values of the key (or client id), the secret, and for
 * Azure the tenant and subscription, plus the Next/Cancel commands and the duration choices of a
 * performance collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SeltaRio.Models.Classes;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class CloudConnectionViewModel : NotifyPropertyBase
    {
        private ObservableCollection<KeyValuePair<TimeSpan, string>> _durationOptions;
        private TimeSpan _selectedDuration;

        public string ParagraphOne { get; set; }
        public string AccessKeyLabel { get; set; }
        public string AccessSecretLabel { get; set; }
        public string TenantLabel { get; set; }
        public string SubscriptionLabel { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }

        public string AccessKeyText { get; set; }
        public SecureStringField AccessKeySecret { get; set; }
        public string TenantText { get; set; }
        public string SubscriptionText { get; set; }

        public bool IsTenantEnabled { get; set; }
        public bool IsSubscriptionEnabled { get; set; }
        public bool IsPerformanceOptionAvailable { get; set; }
        public bool WithPerformanceCollection { get; set; }

        public ObservableCollection<KeyValuePair<TimeSpan, string>> DurationOptions
        {
            get => _durationOptions;
            set { _durationOptions = value; NotifyPropertyChanged(); }
        }

        public TimeSpan SelectedDuration
        {
            get => _selectedDuration;
            set { _selectedDuration = value; NotifyPropertyChanged(); }
        }

        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
