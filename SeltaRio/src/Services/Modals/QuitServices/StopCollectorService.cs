/*
 * Builds the Yes/No modal shown when a collector run stops. Its title and body depend on the
 * current collection type, the exit code and, for some codes, the output option. GetViewModel
 * picks one of two builders, then attaches the No and Yes commands. Both commands call CloseModal,
 * which writes the answer to the controller's StopCollector property before closing.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.QuitViewModels;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.QuitServices
{
    public class StopCollectorService : BaseModalService
    {
        private StopCollectorController _controller;

        #region Constructor(s)
        public StopCollectorService(StopCollectorController _controller)
        {
            this._controller = _controller;
        }
        #endregion

        public StopCollectorViewModel GetViewModel(ExitCodes code)
        {
            // This instance is always replaced by one of the two builders below; the commands are
            // attached after that replacement so they are not lost.
            StopCollectorViewModel viewModel = new StopCollectorViewModel();

            // SyvoVel runs use their own texts; every other collection type goes to
            // GetOtherCollectorsViewModel.
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.SyvoVel)
            {
                viewModel = GetSyvoVelViewModel(code);
            }
            else
            {
                viewModel = GetOtherCollectorsViewModel(code);
            }

            var noAction = new Action<object>((x) =>
            {
                CloseModal(false);
            });
            viewModel.NoButtonAction = new RelayCommand(noAction);

            var yesAction = new Action<object>((x) =>
            {
                CloseModal(true);
            });
            viewModel.YesButtonAction = new RelayCommand(yesAction);

            return viewModel;
        }

        private StopCollectorViewModel GetSyvoVelViewModel(ExitCodes code)
        {
            // For SyvoVel, only COLLECTOR_RUN_CANCELLED counts as cancelled; any other code,
            // including COLLECTOR_RUN_ABORTED, shows the completed texts.
            if (code == ExitCodes.COLLECTOR_RUN_CANCELLED)
            {
                return new StopCollectorViewModel()
                {
                    Title = Strings.GetString(StringIndex._85_Collection_Cancelled),
                    Body = Strings.GetString(StringIndex._81_desc_collection_error),
                };
            }
            else
            {
                return new StopCollectorViewModel()
                {
                    Title = Strings.GetString(StringIndex._84_Collection_Complete),
                    Body = Strings.GetString(StringIndex._80_desc_collection_done),
                };
            }
        }

        private StopCollectorViewModel GetOtherCollectorsViewModel(ExitCodes code)
        {
            // For other collectors, ABORTED shows the cancelled texts, unlike the SyvoVel branch.
            if (code == ExitCodes.COLLECTOR_RUN_ABORTED)
            {
                return new StopCollectorViewModel()
                {
                    Title = Strings.GetString(StringIndex._85_Collection_Cancelled),
                    Body = Strings.GetString(StringIndex._81_desc_collection_error),
                };
            }
            else if (code == ExitCodes.COLLECTOR_RUN_CANCELLED)
            {
                // Cancelled runs whose output option is UploadNow or UploadKit report an upload
                // cancel; any other output option reports a save cancel.
                if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow || AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadKit)
                {
                    return new StopCollectorViewModel()
                    {
                        Title = Strings.GetString(StringIndex._87_Upload_Cancelled),
                        Body = Strings.GetString(StringIndex._83_desc_upload_error),
                    };
                }
                else
                {
                    return new StopCollectorViewModel()
                    {
                        Title = Strings.GetString(StringIndex._86_Collection_Cancelled),
                        Body = Strings.GetString(StringIndex._82_desc_save_error)
                    };
                }
            }
            else
            {
                // Any other code gets the completed title, with no Body set.
                return new StopCollectorViewModel()
                {
                    Title = Strings.GetString(StringIndex._84_Collection_Complete),
                };
            }
        }

        private void CloseModal(bool stopCollector)
        {
            // StopCollector is set before CloseModal, so the controller already holds the answer
            // as the modal closes.
            _controller.StopCollector = stopCollector;
            _controller.CloseModal();
        }
    }
}
