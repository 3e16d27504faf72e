/*
 * Layout contract for adding and removing UI elements and for hiding the collector process header.
 */
using System.Windows;

namespace SeltaRio.Controllers.Collectors
{
    public interface ICollectorLayout
    {
        void HideCollectorProcessHeader();

        int AddChild(UIElement element);

        void RemoveChild(UIElement element);
    }
}
