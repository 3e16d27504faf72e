/*
 * Supplies the view model for the rapid discovery warning page. The caution, credential group and
 * port scanning texts are each built as a localized label, a colon and its copy text. Cancel
 * resets the collector run with no output, and OK advances through the controller.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors.RapidDiscovery;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;
using Strings = DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryWarningService : IService<RapidDiscoveryWarningViewModel>
    {
        #region Privates
        private RapidDiscoveryWarningController _controller;
        #endregion
        public RapidDiscoveryWarningService(RapidDiscoveryWarningController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Builds a new view model on every call. The nested initializer sets Text on the
        /// CancelButton the view model already holds rather than assigning a new button. NextButton
        /// is likewise used as the view model provides it.
        /// </summary>
        public RapidDiscoveryWarningViewModel GetViewModel()
        {
            RapidDiscoveryWarningViewModel viewModel = new RapidDiscoveryWarningViewModel
            {
                CautionText = Strings.GetString(Strings.StringIndex.CAUTION) + ": " + Strings.GetString(Strings.StringIndex.THE_FEATURE_IS_STILL_EXPERIMENTAL),
                CredentialGroupsText = Strings.GetString(Strings.StringIndex.CREDENTIAL_GROUP_BP) + ": " + Strings.GetString(Strings.StringIndex.CREDENTIAL_GROUP_COPY),
                PortScanningText = Strings.GetString(Strings.StringIndex.PORT_SCANNING) + ": " + Strings.GetString(Strings.StringIndex.PORT_SCANNING_COPY),
                CancelButton =
                {
                    Text = Strings.GetString(Strings.StringIndex.CANCEL)
                },
            };
            viewModel.CancelButton.SetCommand(x =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            });

            viewModel.NextButton.Text = Strings.GetString(Strings.StringIndex.OK);
            viewModel.NextButton.SetCommand(x =>
            {
                _controller.GoNext(false);
            });

            return viewModel;
        }
    }
}
