/*
 * Base for class-based constants that carry a read-only key of type T, set by subclasses.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities
{
    public abstract class PolymorphicEnum<T>
    {
        protected PolymorphicEnum(T key)
        {
            Key = key;
        }

        public T Key { get; }
    }
}
