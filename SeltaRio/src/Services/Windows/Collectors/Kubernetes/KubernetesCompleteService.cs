/*
 * Builds the final screen of a Kubernetes collection from the completion state stored under
 * "KubernetesState". Each known outcome sets its own title and message, and the Excel outcome also
 * shows the saved path when one was stored. The web portal button is added only for successful
 * outcomes, while Quit and Run Another Collection are always added. When no state is stored, a
 * bare view model with no text and no buttons is returned.
 */
using SeltaRio.Controllers.Windows.Collectors.Kubernetes;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Windows.Collectors.Kubernetes
{
    public class KubernetesCompleteService : IService<KubernetesCompleteViewModel>
    {
        private KubernetesCompleteController _controller;
        private IStateManager _stateManager;

        public KubernetesCompleteService(KubernetesCompleteController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
        }

        public KubernetesCompleteViewModel GetViewModel()
        {
            KubernetesCompleteViewModel viewModel = new KubernetesCompleteViewModel();

            if (_stateManager.Contains<KubernetesCompletionState>("KubernetesState"))
            {
                KubernetesCompletionState completionState = _stateManager.Get<KubernetesCompletionState>("KubernetesState");
                // Starts as successful. ClusterUnresponsive and any value not listed clear it.
                viewModel.IsSuccessful = true;

                switch (completionState)
                {
                    case KubernetesCompletionState.SuccessUploadLive:
                        viewModel.Title = "Your upload has completed.";
                        viewModel.Message = "You may log into the GartaTro web application to view your data.";
                        break;
                    case KubernetesCompletionState.SuccessSiokit:
                        viewModel.Title = "Your files have been packaged.";
                        viewModel.Message = "A SIOKIT file has been created that you will need to upload in order to view your data.";
                        break;
                    case KubernetesCompletionState.SuccessExcel:
                        viewModel.Title = "Excel File saved";
                        // Without a stored Excel path, only the title is shown.
                        if (_stateManager.Contains<string>("KubernetesExcelPath"))
                        {
                            viewModel.Path = _stateManager.Get<string>("KubernetesExcelPath");
                            viewModel.PathMessage = "Your Excel file is located here:";
                        }
                        break;
                    case KubernetesCompletionState.ClusterUnresponsive:
                        viewModel.Title = "All Files Failed";
                        viewModel.Message = "Please check the uploaded KubeConfig files and rerun the collection.";
                        viewModel.IsSuccessful = false;
                        break;
                    // Unknown states get no title or message and no portal button, but still get
                    // Quit and Run Another Collection.
                    default:
                        viewModel.IsSuccessful = false;
                        break;
                }

                if (viewModel.IsSuccessful)
                {
                    viewModel.LaunchWebPortal = new ButtonObject();
                    viewModel.LaunchWebPortal.Text = "Launch Web Portal";
                    viewModel.LaunchWebPortal.SetCommand((cmd) =>
                    {
                        MetaFileHelper.LaunchWebPortal();
                    });
                }
                viewModel.Quit = new ButtonObject();
                viewModel.Quit.Text = "Quit";
                viewModel.Quit.SetCommand((cmd) =>
                {
                    // Closes the application with the APP_CLOSED exit code.
                    AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED);

                });
                viewModel.RunAnotherCollection = new ButtonObject();
                viewModel.RunAnotherCollection.Text = "Run Another Collection";
                viewModel.RunAnotherCollection.SetCommand((cmd) =>
                {
                    // Restarts the collector flow from the beginning.
                    AppRunner.ResetCollectorProcess();
                });
            }

            return viewModel;
        }
    }
}
