/*
 * Lazy singleton base. The first read of Instance builds the one TClass object, and later reads
 * return that same object.
 */
using System;

namespace SeltaRio.Utility.Enums
{
	public abstract class SingeltonBase<TClass> where TClass : class
	{
		private static readonly Lazy<TClass> sInstance = new Lazy<TClass>(() => CreateInstanceOfTClass());

		public static TClass Instance
		{
			get
			{
				return sInstance.Value;
			}
		}

		private static TClass CreateInstanceOfTClass()
		{
			// Passing true allows non-public constructors, so derived helpers can keep private
			// ones.
			return Activator.CreateInstance(typeof(TClass), true) as TClass;
		}
		protected SingeltonBase()
		{ }
	}
}
