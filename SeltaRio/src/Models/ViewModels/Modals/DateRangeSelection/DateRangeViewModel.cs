/*
 * Models a dialog for choosing a start moment and an end moment inside a window of allowed days.
 * DateTimeRangeViewModel owns the two pickers and copies its window bounds into both when
 * DurationParameter is set. DateRangeViewModel adds captions, commands and the ValidRange check.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Microsoft.SqlServer.Server;

namespace SeltaRio.Models.ViewModels.Modals.DateRangeSelection
{
    public class DateRangeViewModel : DateTimeRangeViewModel
    {
        public string ContinueText { get; set; }
        public string CancelText { get; set; }
        public string ParagraphOne { get; set; }
        public string StartText { get; set; }
        public string EndText { get; set; }
        public ICommand ContinueAction { get; set; }
        public ICommand CancelAction { get; set; }
        private bool StartDateTimeValid => StartDateTime.IsDateValid && StartDateTime.IsTimeValid;
        private bool EndDateTimeValid => EndDateTime.IsDateValid && EndDateTime.IsTimeValid;

        /// <summary>
        /// True only when both pickers are valid and the end is at least two hours after the start.
        /// For example, a start of 09:30 with an end of 11:29 gives false, and an end of 11:30
        /// gives true.
        /// </summary>
        public bool ValidRange => StartDateTimeValid && EndDateTimeValid  ? StartDateTime.DateTimeSelected.AddHours(2) <= EndDateTime.DateTimeSelected : false;
    }

    public class DateTimeRangeViewModel
    {
        private TimeSpan _durationParamater;
        public DateTimeRangeViewModel()
        {
            StartDateTime = new DateTimeViewModel();
            EndDateTime = new DateTimeViewModel();
        }
        public DateTime BeginTimeParameter { get; set; }
        /// <summary>
        /// Set BeginTimeParameter first, because only this setter copies the bounds. A later change
        /// to the begin time reaches the pickers only when the duration is set again.
        /// </summary>
        public TimeSpan DurationParameter
        {
            get => _durationParamater;
            set {
                _durationParamater = value;
                StartDateTime.FirstDay = FirstDay;
                EndDateTime.FirstDay = FirstDay;
                StartDateTime.LastDay = LastDay;
                EndDateTime.LastDay = LastDay;
            }
        }
        public DateTime FirstDay => BeginTimeParameter;

        public DateTime LastDay => BeginTimeParameter.Add(DurationParameter);

        public DateTimeViewModel StartDateTime { get; set; }
        public DateTimeViewModel EndDateTime { get; set; }
    }

    public class DateTimeViewModel
    {
        public DateTime FirstDay { get; set; }
        public DateTime LastDay { get; set; }
        public DateTime? DateSelected { get; set; }
        public TimeSpan TimeSelected { get; set; }
        public bool IsDateValid { get; set; }
        public bool IsTimeValid { get; set; }
        /// <summary>
        /// With no date this yields the default DateTime, which is the minimum value.
        /// </summary>
        public DateTime DateTimeSelected => DateSelected.HasValue ? DateSelected.Value.Add(TimeSelected) : new DateTime();

    }
}
