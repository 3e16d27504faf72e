/*
 * Generic contract that exposes a read-only Key of type IKey.
 */
namespace SeltaRio.Utility.Interfaces
{
    public interface IAttribute<IKey>
    {
        IKey Key { get; }
    }
}
