/*
 * Generic contract that returns a view model of type T.
 */
namespace SeltaRio.Controllers.Windows.Interfaces
{
    public interface IService<T>
    {
        /// <summary>
        /// Sends out the completed VM for potential UI update
        /// </summary>
        T GetViewModel();
    }
}
