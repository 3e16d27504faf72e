/*
 * Builds a fresh view model for an introduction modal on each GetViewModel call: localized header,
 * paragraph and button texts, plus two commands. Cancel resets the whole collector process, and
 * Next hands control to the controller's next step.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System;

namespace SeltaRio.Services.Collectors
{
    public class VMAXIntroductionService : BaseModalService
    {
        private VMAXIntroductionController _controller;

        public VMAXIntroductionService(VMAXIntroductionController controller)
        {
            _controller = controller;
        }

        public VMAXIntroductionViewModel GetViewModel()
        {
            VMAXIntroductionViewModel viewModel = new VMAXIntroductionViewModel
            {
                ParagraphOneText = Strings.GetString(Strings.StringIndex.VMAX_INTRO_PARAGRAPH_ONE),
                PerformanceText = Strings.GetString(Strings.StringIndex.VMAX_INTRO_PERFORMANCE),
                ConfigurationText = Strings.GetString(Strings.StringIndex.VMAX_INTRO_CONFIGURATION),
                HeaderText = Strings.GetString(Strings.StringIndex.VMAX_INTRO_HEADER),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL),
                NextButtonText = Strings.GetString(Strings.StringIndex.NEXT)
            };

            Action<object> cancelButtonAction = x =>
            {
                // This resets with no output option and both flags set, the same call the warning
                // modal's cancel makes.
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            };
            viewModel.CancelButtonAction = new RelayCommand(cancelButtonAction);

            Action<object> nextButtonAction = x =>
            {
                // Nothing from the modal is passed on; the controller is only asked to move
                // forward.
                _controller.GoNext(false, null);
            };
            viewModel.NextButtonAction = new RelayCommand(nextButtonAction);

            return viewModel;
        }
    }
}
