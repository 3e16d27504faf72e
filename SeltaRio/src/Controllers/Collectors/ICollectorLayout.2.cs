/*
 * Layout that can hide its process header and add or remove child elements.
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
