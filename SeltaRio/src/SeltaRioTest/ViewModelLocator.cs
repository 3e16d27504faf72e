/*
 * Test helper: finds the page (panel) of a wizard step by its name, the step controller's type
 * name without "Controller" (see PageLister); reached from a step as controller.ViewModelLocator.
 */
using SeltaRio.Controllers.Collectors.Common;
using System.Collections.Generic;

namespace SeltaRioTest
{
    public class ViewModelLocator
    {
        private readonly Dictionary<string, object> _views = new Dictionary<string, object>();

        public ViewModelLocator(CustomLinkedListController controller)
        {
            _views[controller.GetType().Name.Replace("Controller", "")] = controller.Panel;
        }

        public object GetView(string pageName)
        {
            return _views[pageName];
        }
    }

    public static class ViewModelLocatorExtensions
    {
        extension(CustomLinkedListController controller)
        {
            public ViewModelLocator ViewModelLocator => new ViewModelLocator(controller);
        }
    }
}
