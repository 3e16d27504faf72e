/*
 * Declares a generic attribute that exposes a read-only key of type IKey.
 */
namespace SeltaRio.Utility.Interfaces
{
    /// <typeparam name="IKey">Key</typeparam>
    public interface IAttribute<IKey>
    {
        IKey Key { get; }
    }
}
