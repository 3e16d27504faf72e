/*
 * Date and time picker whose view model comes from DataContext. A typed date is checked against
 * the FirstDay to LastDay range, and a valid one fills the time list with hourly slots and marks
 * that day in a popup calendar. The calendar shows a 42-cell, Sunday-first grid for each month,
 * built on the first visit and cached by (month, year), so later selection changes only flip day
 * statuses in place. UserControl_Loaded must run first: it builds the default slots, creates the
 * popup view model with its cache and paging commands, and writes the starting date text. With
 * EndRange set, the picker starts on LastDay and preselects the last slot instead of the first.
 */
using SeltaRio.Exceptions;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Modals.DateRangeSelection;
using SeltaRio.Resources.Localization;
using SeltaRio.Utility;
using GartaTro.Collector.Next;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SeltaRio.Controls.CustomControls
{
    public partial class CustomDateTimePicker : UserControl
    {
        /// <summary>
        /// All 24 hourly slots, used for days that lie strictly inside the range.
        /// </summary>
        private List<String> defaultTimes = new List<String>();
        /// <summary>
        /// Slots for the selected day; its first and last entries set the bounds for valid typed
        /// times.
        /// </summary>
        private List<String> currentTimeList = new List<String>();
        private const int DISPLAY_WEEKS = 6;
        private const int DISPLAY_DAYS = 7;
        /// <summary>
        /// Six weeks of seven days gives 42 cells, enough to hold any month.
        /// </summary>
        private const int DISPLAY_TOTAL_DAYS = DISPLAY_WEEKS * DISPLAY_DAYS;
        /// <summary>
        /// Slot spacing, and also the unit the rounding helpers round to.
        /// </summary>
        private const int INCREMENT_MINUTES = 60;
        private PopUpViewModel _popupViewModel;

        public static readonly DependencyProperty EndRangeProperty =
            DependencyProperty.Register("EndRange", //property name
                typeof(bool),
                typeof(CustomDateTimePicker), //.net type of property
                new PropertyMetadata(false)); //default value for property   

        public bool EndRange
        {
            get
            {
                return (bool)GetValue(EndRangeProperty);
            }
            set
            {
                SetValue(EndRangeProperty, value);
            }
        }

        private DateTimeViewModel GetDataContext
        {
            get { return (DateTimeViewModel)DataContext; }
        }

        public CustomDateTimePicker()
        {
            InitializeComponent();
        }

        private void CheckDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;

            DateTimeViewModel vm = GetDataContext;

            List<String> timesPerDay = new List<String>();

            // A parsed date is accepted only when its calendar date lies within the range, both
            // ends included.
            if (DateTime.TryParse(txt.Text, out DateTime date) &&
                    date.Date >= vm.FirstDay.Date &&
                    date.Date <= vm.LastDay.Date
                )
            {
                // Typing the same value again leaves the slots and the selection as they are.
                if (vm.DateSelected != date)
                {
                    vm.DateSelected = date;
                    vm.IsDateValid = true;
                    timeControl.IsEnabled = true;

                    // Compared by calendar date, so a time part typed with the date does not
                    // change which branch is taken.
                    if (date.Date > vm.FirstDay.Date && date.Date < vm.LastDay.Date)
                    {
                        // Days strictly between the two ends get the full day of slots.
                        currentTimeList = defaultTimes;
                    }
                    else if (date < vm.LastDay.Date) //is first date
                    {                       
                        // On the first day, slots run from FirstDay rounded to the nearest hour up
                        // to the next midnight; FirstDay 09:40 gives 10:00 through 23:00.
                        DateTime start = RoundNearestIncrement(vm.FirstDay);
                        DateTime end = start.AddDays(1).Date;

                        BuildTimes(start, end, timesPerDay);

                        currentTimeList = timesPerDay;
                    }
                    else  //is last day set
                    {
                        // Slots on the last day run from midnight (or from FirstDay rounded to the
                        // nearest hour when both fall on the same day) up to, but not including,
                        // LastDay rounded to the nearest hour; LastDay 14:10 gives "00:00" through
                        // "13:00".
                        DateTime start = vm.FirstDay.Date == vm.LastDay.Date ? RoundNearestIncrement(vm.FirstDay) : vm.LastDay.Date;
                        DateTime end = RoundNearestIncrement(vm.LastDay);

                        BuildTimes(start, end, timesPerDay);

                        currentTimeList = timesPerDay;
                    }

                    availableTimes.ItemsSource = currentTimeList;

                    // An end-range picker preselects the last slot, and a start picker the first.
                    if(EndRange)
                    {
                        availableTimes.SelectedIndex = currentTimeList.Count - 1;
                    }
                    else
                    {
                        availableTimes.SelectedIndex = 0;
                    }

                    // Selected marks are cleared from every cached grid before the new date is
                    // marked. The new date is then marked in each cached grid that shows it, which
                    // can include spill-over cells of a neighbouring month.
                    DeselectSelected();

                    SelectSelected();
                }

            }
            else
            {
                // Unparsable or out-of-range text clears the date, disables the time control and
                // empties its list.
                vm.DateSelected = null;
                vm.IsDateValid = false;
                timeControl.IsEnabled = false;
                availableTimes.SelectedIndex = -1;
                DeselectSelected();
                availableTimes.ItemsSource = new List<String>();
            }
        }

        /// <summary>
        /// Sets every Selected day in every cached month back to Selectable. It reads
        /// _popupViewModel, so it relies on UserControl_Loaded having run.
        /// </summary>
        private void DeselectSelected()
        {
            Dictionary<Tuple<int, int>, ObservableCollection<DayViewModel>> daysForMonth = _popupViewModel.DaysForMonth;
            if (daysForMonth.Count > 0)
            {
                var monthsWithSelectedDays = daysForMonth.Where(w => w.Value.Any(a => a.Status == DayStatus.Selected)).ToList();

                if (monthsWithSelectedDays.Count > 0)
                {
                    foreach (var days in monthsWithSelectedDays)
                    {
                        foreach (var day in days.Value.Where(w => w.Status == DayStatus.Selected))
                        {
                            day.Status = DayStatus.Selectable;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks as Selected each cell, in every cached month grid, whose date equals the date part
        /// of DateSelected; months whose grids are not yet built are left alone.
        /// </summary>
        private void SelectSelected()
        {
            Dictionary<Tuple<int, int>, ObservableCollection<DayViewModel>> daysForMonth = _popupViewModel.DaysForMonth;
            DateTimeViewModel vm = GetDataContext;

            if (daysForMonth.Count > 0 &&
                vm.DateSelected.HasValue)
            {
                var eligibleDays = daysForMonth.Where(w => w.Value.Any(a => a.Date.Date == vm.DateSelected.Value.Date)).ToList();

                if(eligibleDays == null) //remainder from paging
                {
                    UpdateDays(new DateTime(vm.DateSelected.Value.Year, vm.DateSelected.Value.Month, vm.DateSelected.Value.Day));
                    eligibleDays = daysForMonth.Where(w => w.Key.Item1 == vm.DateSelected.Value.Month && w.Key.Item2 == vm.DateSelected.Value.Year).ToList();
                }

                foreach (var days in eligibleDays)
                {
                    foreach (var day in days.Value.Where(w => w.Date.Date == vm.DateSelected.Value.Date))
                    {
                        day.Status = DayStatus.Selected;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the popup on the month last shown, building that month's grid if it is not cached
        /// yet.
        /// </summary>
        private void CalendarClicked_Click(object sender, RoutedEventArgs e)
        {
            UpdateDays(_popupViewModel.CurrentMonth.Date);
            calendarPickerPopup.IsOpen = true;
        }
        /// <summary>
        /// Shows the grid for date's month, builds and caches it on first use, and records date as
        /// the current month. The grid starts on the Sunday on or before the 1st, so a month whose
        /// 1st is a Wednesday (DayOfWeek 3) starts three days earlier. It always holds 42 days,
        /// spilling into the neighbouring months.
        /// </summary>
        private void UpdateDays(DateTime date)
        {
            //Tuple-month,year
            Tuple<int,int> currentMonth = new Tuple<int, int>(date.Month, date.Year);

            if (_popupViewModel.DaysForMonth.ContainsKey(currentMonth))
            {
                _popupViewModel.DisplayDays = _popupViewModel.DaysForMonth[currentMonth];
            }
            else
            {
                DateTime firstDayOfMonth = new DateTime(date.Year, date.Month, 1);
                DayOfWeek startDayOfWeek = firstDayOfMonth.DayOfWeek;

                DateTime calendarFirstDate = firstDayOfMonth.AddDays(-(int)startDayOfWeek);
                                
                int daysStart = 0;

                ObservableCollection<DayViewModel> daysForTime = new ObservableCollection<DayViewModel>();

                DateTimeViewModel vm = (DateTimeViewModel)this.DataContext;

                while (daysStart < DISPLAY_TOTAL_DAYS)
                {
                    // Cells outside FirstDay to LastDay are grayed out, and the range test
                    // compares dates only.
                    DayViewModel day = new DayViewModel() { Date = calendarFirstDate.Date, 
                        Status = calendarFirstDate.Date >= vm.FirstDay.Date && 
                        calendarFirstDate.Date <= vm.LastDay.Date ? DayStatus.Selectable : DayStatus.GrayOut };


                    // Matches only when DateSelected is non-null and has no time of day, because
                    // each cell date is at midnight.
                    if (day.Date == GetDataContext.DateSelected)
                    {
                        day.Status = DayStatus.Selected;
                    }

                    // Gray cells cannot run the command; any other cell is handed to Selected.
                    day.Selected =
                        new RelayCommand(
                            x => day.Status != DayStatus.GrayOut,
                            x => Selected(day));

                    daysForTime.Add(day);

                    calendarFirstDate = calendarFirstDate.AddDays(1);
                    daysStart++;
                }

                _popupViewModel.DisplayDays = daysForTime;

                // The cells are cached under the same (month, year) key looked up above, so later
                // visits reuse them along with their statuses.
                _popupViewModel.DaysForMonth.Add(new Tuple<int, int>(date.Month, date.Year), daysForTime);

                picker.lsbFilesOptional.Items.Refresh();
            }

            // Set on both paths; the paging commands read it to find the neighbouring month.
            _popupViewModel.CurrentMonth.Date = date;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Default slots run from today's midnight to tomorrow's midnight, giving 00:00 through
            // 23:00.
            DateTime start = DateTime.Today;
            DateTime end = DateTime.Today.AddDays(1);

            BuildTimes(start, end, defaultTimes);

            _popupViewModel = new PopUpViewModel();
            _popupViewModel.DaysForMonth = new Dictionary<Tuple<int, int>, ObservableCollection<DayViewModel>>();

            //Set end of time and start of time
            List<int> monthsAllowed = new List<int>();
            DateTimeViewModel existingData = GetDataContext;
            DateTime startRange = existingData.FirstDay.Date;
            DateTime endRange = existingData.LastDay.Date;
            // Records every month in range as year * 12 + month, inclusive of both ends.
            while (startRange.Year < endRange.Year || (startRange.Year == endRange.Year && startRange.Month <= endRange.Month))
            {
                // Only year and month are compared, so when AddMonths clamps a day such as the
                // 31st to the end of a shorter month, no month is skipped. November to the next
                // February gives four keys, and the year term keeps them apart from the same
                // months of other years.
                monthsAllowed.Add(startRange.Year * 12 + startRange.Month);
                startRange = startRange.AddMonths(1);
            }

            _popupViewModel.CurrentMonth = new DateTimeDisplay();
            // The popup first opens on FirstDay's month, even for an end-range picker.
            _popupViewModel.CurrentMonth.Date = GetDataContext.FirstDay.Date;

            // Paging is allowed while the target month, with its year, is in the list.
            _popupViewModel.GoLeft =
              new RelayCommand(
                  x => monthsAllowed.Any(a => _popupViewModel.CurrentMonth.Date.AddMonths(-1).Year * 12 + _popupViewModel.CurrentMonth.Date.AddMonths(-1).Month == a),
                  x => UpdateDays(_popupViewModel.CurrentMonth.Date.AddMonths(-1)));

            _popupViewModel.GoRight =
              new RelayCommand(
                  x => monthsAllowed.Any(a => _popupViewModel.CurrentMonth.Date.AddMonths(1).Year * 12 + _popupViewModel.CurrentMonth.Date.AddMonths(1).Month == a),
                  x => UpdateDays(_popupViewModel.CurrentMonth.Date.AddMonths(1)));

            // The starting text is LastDay for an end-range picker and FirstDay otherwise, written
            // as a short date.
            if (EndRange)
            {
                dateText.Text = GetDataContext.LastDay.ToShortDateString();
            }
            else
            {
                dateText.Text = GetDataContext.FirstDay.ToShortDateString();
            }

            calendarPickerPopup.DataContext = _popupViewModel;
        }

        /// <summary>
        /// Writes the clicked day into the date box as a short date, then moves the popup to that
        /// day's month, reusing the cached grid.
        /// </summary>
        private void Selected(DayViewModel date)
        {
            dateText.Text = date.Date.ToShortDateString();
            UpdateDays(date.Date);
        }

        /// <summary>
        /// Appends one HH:mm string per hour, starting at start and continuing while the time is
        /// still before end; 14:00 to 16:30 gives 14:00, 15:00 and 16:00. Nothing is added when end
        /// is not after start. The invariant culture keeps the format fixed.
        /// </summary>
        private void BuildTimes(DateTime start, DateTime end, List<String> times)
        {
            while (end > start)
            {
                times.Add(start.ToString("HH:mm",CultureInfo.InvariantCulture));
                start = start.AddMinutes(INCREMENT_MINUTES);
            }
        }
        /// <summary>
        /// Minutes from 30 upward go to the next hour and lower minutes to the current hour;
        /// seconds are left as they are.
        /// </summary>
        private DateTime RoundNearestIncrement(DateTime dt)
        {
            if (dt.Minute >= 30)
            {
                return RoundUpIncrement(dt);
            }
            else
            {
                return RoundDownIncrement(dt);
            }
        }
        private DateTime RoundUpIncrement(DateTime dt)
        {
            // (60 - 45) % 60 = 15 takes 10:45 to 11:00, and the modulo makes an exact hour add
            // nothing.
            return dt.AddMinutes((INCREMENT_MINUTES - dt.Minute) % INCREMENT_MINUTES);
        }

        private DateTime RoundDownIncrement(DateTime dt)
        {
            // Unary minus binds first, so 10:20 gives -20 % 60 = -20 and lands on 10:00.
            return dt.AddMinutes(-dt.Minute % INCREMENT_MINUTES);
        }

        private void availableTimes_TextChanged(object sender, TextChangedEventArgs e)
        {
            ComboBox txt = (ComboBox)sender;

            DateTimeViewModel vm = GetDataContext;

            // A typed time counts as valid only between the first and last slot, inclusive. With
            // slots 10:00 through 23:00, both 09:30 and 23:30 are invalid.
            if (TimeSpan.TryParse(txt.Text, out TimeSpan time) && currentTimeList.Count > 0)
            {
                vm.TimeSelected = time;

                TimeSpan lastTime;
                // Last and First are reached only when the list has at least one slot.
                TimeSpan.TryParse(currentTimeList.Last(), out lastTime);

                TimeSpan firstTime;
                TimeSpan.TryParse(currentTimeList.First(), out firstTime);

                vm.IsTimeValid = firstTime <= time && time <= lastTime;

            }
            else
            {
                vm.IsTimeValid = false;
            }
        }
    }

    /// <summary>
    /// Pairs DayStatus with the label "Day Status" through EnumHelper, with a private constructor.
    /// </summary>
    public sealed class DayStatusHelper : SeltaRio.Utility.Enums.EnumHelper<DayStatusHelper, DayStatus>
    {
        DayStatusHelper() : base("Day Status") { }
    }

}
