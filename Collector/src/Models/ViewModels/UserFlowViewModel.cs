/*
 * Holds the display text, identifiers, command and state of one user flow. The constructor creates
 * the Visibility and IsEnabled wrappers, so a new flow starts enabled, with its Visibility wrapper
 * at the enum's zero value, Visible.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace Collector.Models.ViewModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class UserFlowViewModel
    {
        public UserFlowViewModel()
        {
            Visibility = new NotifyObject<Visibility>();
            IsEnabled = new NotifyObject<bool>() { Value = true };
        }

        /// <summary>
        /// Get-only with an initializer, so it is 0.5 on every instance and cannot be reassigned.
        /// </summary>
        public double Multi { get; } = 0.5;

        public string AutomationId { get; set; }

        public string DisplayName { get; set; }

        public string UserFlowId { get; set; }

        public ICommand StartUserFlow { get; set; }

        public bool IsToggled { get; set; }

        public bool IsRequested { get; set; }

        /// <summary>
        /// This is copied in as a double, so fractional widths pass through unchanged.
        /// </summary>
        public double UserFlowButtonWidth { get; set; }

        public string ReleaseNote { get; set; }

        public string ToolTipInfo { get; set; }

        public string Summary { get; set; }

        public bool HasStartText { get; set; }

        public NotifyObject<Visibility> Visibility { get; set; }

        public NotifyObject<bool> IsEnabled { get; set; }
    }
}
