/*
 * Gives each derived class one lazily created instance, reached through the static Instance
 * property.
 */
using System;

namespace SeltaRio.Utility.Enums
{
    /// <summary>
    /// Singleton class
    /// </summary>
    public abstract class SingeltonBase<TClass>
        where TClass : class
    {
        /// <summary>
        /// Singleton Instance
        /// </summary>
        public static TClass Instance
        {
            get
            {
                // Reading Value runs CreateInstanceOfTClass on first access only, and Lazy's
                // default thread-safe mode builds a single instance even under concurrent first
                // reads.
                return sInstance.Value;
            }
        }

        private static readonly Lazy<TClass> sInstance = new Lazy<TClass>(() => CreateInstanceOfTClass());

        /// <summary>
        /// Creates instance of the Singleton
        /// </summary>
        private static TClass CreateInstanceOfTClass()
        {
            // Passing true lets Activator call a non-public constructor, so derived helpers can
            // keep their constructors private.
            return Activator.CreateInstance(typeof(TClass), true) as TClass;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected SingeltonBase()
        {
        }
    }
}
