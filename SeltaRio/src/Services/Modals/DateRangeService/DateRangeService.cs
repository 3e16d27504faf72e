/*
 * Drives a modal for picking the time range of data to collect. GetViewModel seeds the view model
 * with a start time and a duration. On Continue, ReturnModal hands the chosen start and the span
 * up to the chosen end to the target manager and then closes the modal. On Cancel it only records
 * the flag that IsCancelled reports.
 */
using SeltaRio.Controllers.Modals.DateRangeSelection;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.DateRangeSelection;
using SeltaRio.Services.Modals.Base;
using DotNetPLog;
using System;

namespace SeltaRio.Services.Modals.DateRangeService
{


    public class DateRangeService : BaseModalService
    {
        private DateRangeController _controller;
        private bool _isCancelled;

        public DateRangeService(DateRangeController controller)
        {
            _controller = controller;
        }


        public DateRangeViewModel GetViewModel(DateTime begin, TimeSpan duration)
        {
            // The begin time is cut down to the whole minute by subtracting its ticks past the
            // minute; 10:15:42.5, for example, becomes 10:15:00.
            var viewModel = new DateRangeViewModel()
            {
                ParagraphOne = "Select a range of data to be collected. The maximum is one week prior to now.",
                ContinueText = Strings.GetString(Strings.StringIndex.CONTINUE),
                CancelText = Strings.GetString(Strings.StringIndex.CANCEL),
                StartText = Strings.GetString(Strings.StringIndex.STARTTIME),
                EndText = "End",
                BeginTimeParameter = begin.AddTicks(-(begin.Ticks % TimeSpan.TicksPerMinute)),
                DurationParameter = duration
            };

            // Continue is enabled only while the view model reports ValidRange.
            viewModel.ContinueAction = new RelayCommand((x) => viewModel.ValidRange, (x) => ReturnModal(viewModel));

            viewModel.CancelAction = new RelayCommand((x) => ReturnModal(viewModel, true));


            return viewModel;
        }

        public bool IsCancelled()
        {
            return _isCancelled;
        }

        private void ReturnModal(DateRangeViewModel viewModel, bool cancelled = false)
        {
            _isCancelled = cancelled;
            
            if (!cancelled)
            {
                var begin = viewModel.StartDateTime.DateTimeSelected;
                var end = viewModel.EndDateTime.DateTimeSelected;
                // The duration is the end minus the start, in ticks. A start of 09:00 and an end
                // of 11:30, for example, give a span of 2.5 hours.
                _targetManager.SetUnityArchiveRange(begin, TimeSpan.FromTicks(end.Ticks - begin.Ticks));
            }
            
            // The modal closes on both paths, after the range has been stored when the user did
            // not cancel.
            _controller.CloseModal();
        }
    }
}
