/*
 * Modal that lists devices under an insecure SSL warning and hands the chosen display names back
 * through SelectedDevices.
 */
using System.Collections.Generic;

namespace SeltaRio.Controls.Modals.RapidDiscovery.InsecureSslWarningModal
{
    public interface IInsecureSslWarningModal : IModalWindow
    {
        /// <summary>
        /// After the user submits, contains the display names of the selected devices.
        /// Empty if the user cancelled.
        /// </summary>
        public IList<string> SelectedDevices { get; set; }
    }
}
