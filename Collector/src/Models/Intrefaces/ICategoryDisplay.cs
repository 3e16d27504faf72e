/*
 * Interface with one parameterless method that returns the current category as a string.
 */
namespace Collector.Models.Intrefaces
{
    public interface ICategoryDisplay
    {
        string GetCurrentCategory();
    }
}
