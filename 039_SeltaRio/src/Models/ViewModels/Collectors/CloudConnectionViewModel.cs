/*
 * Backs the shared cloud connection screen (AWS and Azure). It holds the access key (client id),
 * the secret, and for Azure the tenant and subscription inputs, with their labels, the duration
 * choices and the performance option. Written from its callers (AWSConnectionService,
 * AzureConnectionService and their controllers).
 */
using SeltaRio.Models.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class CloudConnectionViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<KeyValuePair<TimeSpan, string>> _durationOptions;
        private TimeSpan _selectedDuration;
        private bool _withPerformanceCollection;

        #region Databinding Parameters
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

        /// <summary>
        /// The tenant and subscription inputs are shown only where the flow asks for them (Azure).
        /// </summary>
        public bool IsTenantEnabled { get; set; }
        public bool IsSubscriptionEnabled { get; set; }

        public bool IsPerformanceOptionAvailable { get; set; }

        public bool WithPerformanceCollection
        {
            get { return _withPerformanceCollection; }
            set
            {
                _withPerformanceCollection = value;
                NotifyPropertyChanged("WithPerformanceCollection");
            }
        }

        public ObservableCollection<KeyValuePair<TimeSpan, string>> DurationOptions
        {
            get { return _durationOptions; }
            set
            {
                _durationOptions = value;
                NotifyPropertyChanged("DurationOptions");
            }
        }

        public TimeSpan SelectedDuration
        {
            get { return _selectedDuration; }
            set
            {
                _selectedDuration = value;
                NotifyPropertyChanged("SelectedDuration");
            }
        }
        #endregion

        #region Command Parameters
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
