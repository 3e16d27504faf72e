/*
 * Service that supplies a view model of type T.
 */
namespace SeltaRio.Controllers.Windows.Interfaces
{
    public interface IService<T>
    {
        T GetViewModel();
    }
}
