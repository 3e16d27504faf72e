/*
 * Test helper: GoNext(input) enters the input in a connection page's address field and presses the
 * page's Next button, the way a user would; SubmitRun tells whether Next could run (its command
 * accepted the page) and was pressed.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRioTest
{
    public class GoNextResult
    {
        public bool SubmitRun { get; set; }
    }

    public static class GoNextExtensions
    {
        extension(CustomLinkedListController controller)
        {
            public GoNextResult GoNext(string input)
            {
                ClusterSelectionViewModel model = (ClusterSelectionViewModel)controller.Panel.DataContext;
                model.AddressText = input;
                bool submitRun = model.NextButtonAction.CanExecute(null);
                if (submitRun)
                {
                    model.NextButtonAction.Execute(null);
                }

                return new GoNextResult { SubmitRun = submitRun };
            }
        }
    }
}
