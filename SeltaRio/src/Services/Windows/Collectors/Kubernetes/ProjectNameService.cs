/*
 * Builds the project naming screen. Next is enabled only while the name box is non-empty, and it
 * stores the text under "ProjectName" before advancing. SaveSiokitService later reads that key to
 * build the file name. Back returns to the previous screen and Cancel resets the collector flow.
 */
using SeltaRio.Controllers.Windows.Collectors.Kubernetes;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.ViewModels.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;

namespace SeltaRio.Services.Windows.Collectors.Kubernetes
{
    public class ProjectNameService : IService<ProjectNameViewModel>
    {
        private ProjectNameController _controller;
        private IStateManager _stateManager;

        public ProjectNameService(ProjectNameController controller, IStateManager stateManager)
        {

            _controller = controller;
            _stateManager = stateManager;
        }

        public ProjectNameViewModel GetViewModel()
        {
            // A new view model is built on every call, so any earlier text is not carried over.
            ProjectNameViewModel viewModel = new ProjectNameViewModel();

            viewModel.Title = "Name the new project that will be created";
            viewModel.Description = "Provide a name for your project below, the project names are case-insensitive.";
            viewModel.ProjectName = new TextBoxObject { Hint = "Enter project name" };


            viewModel.Back = new ButtonObject(cmd =>
            {
                _controller.GoBack();
            });
            viewModel.Back.Text = "Back";

            viewModel.Cancel = new ButtonObject(cmd =>
            {
                AppRunner.ResetCollectorProcess();
            });
            viewModel.Cancel.Text = "Cancel";

            viewModel.Next = new ButtonObject(cmd =>
            {
                GoNext(viewModel);
            },
           canExec => !string.IsNullOrEmpty(viewModel.ProjectName.Content));
            viewModel.Next.Text = "Next";

            return viewModel;
        }

        private void GoNext(ProjectNameViewModel viewModel)
        {
            // The name is stored before navigating so the next screen can read it.
            _stateManager.Add("ProjectName", viewModel.ProjectName.Content);
            _controller.GoNext();
        }
    }
}
