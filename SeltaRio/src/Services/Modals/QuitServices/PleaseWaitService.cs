/*
 * Builds a plain "please wait" modal view model with a localized title and message and no buttons
 * or commands, so this service needs no controller.
 */
using DotNetPLog;
using SeltaRio.Models.ViewModels.Modals.QuitViewModels;
using SeltaRio.Services.Modals.Base;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.QuitServices
{
    public class PleaseWaitService : BaseModalService
    {
        public PleaseWaitViewModel GetViewModel()
        {
            PleaseWaitViewModel viewModel = new PleaseWaitViewModel()
            {
                Title = Strings.GetString(StringIndex._443_Please_Wait),
                Message = Strings.GetString(StringIndex._442_desc_Please_Wait)
            };

            return viewModel;
        }
    }
}
