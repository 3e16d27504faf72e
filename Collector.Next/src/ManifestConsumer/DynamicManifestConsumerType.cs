/*
 * Builds consumers of type T at run time. It creates T through a constructor that takes this type
 * object and the config. If T has a public, non-abstract method named Initialize, that method is
 * called with the progress reporter and cancellation token, and its result is awaited. Exceptions
 * wrapped by reflection or tasks are unwrapped so callers see the inner exception.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Collector.Common.Interfaces;
using Collector.Next.Interfaces;

namespace Collector.Next.ManifestConsumer
{
#pragma warning disable 1591

   /// <summary>
   /// A class that supports the dynamic creation of ManifestConsumer instances using reflection.
   /// </summary>
   /// <typeparam name="T">A type implementing IManifestConsumer.</typeparam>
   public class DynamicManifestConsumerType<T> : ManifestConsumerTypeBase
   {
      #region Helpers

      private static ManifestConsumerTypeAccessibility TranslateFlags(AdaptorFlag flags)
      {
         // Starts from Enabled and ORs in one bit per set flag; for example, Hidden|Internal
         // yields Enabled|Hidden|Internal.
         var rc = ManifestConsumerTypeAccessibility.Enabled;

         if ((flags & AdaptorFlag.Hidden) != 0)
         {
            rc |= ManifestConsumerTypeAccessibility.Hidden;
         }

         if ((flags & AdaptorFlag.Disabled) != 0)
         {
            rc |= ManifestConsumerTypeAccessibility.Disabled;
         }

         // DoNotRegister sets the same Disabled bit, so either flag disables the type.
         if ((flags & AdaptorFlag.DoNotRegister) != 0)
         {
            rc |= ManifestConsumerTypeAccessibility.Disabled;
         }

         if ((flags & AdaptorFlag.Internal) != 0)
         {
            rc |= ManifestConsumerTypeAccessibility.Internal;
         }

         return rc;
      }

      private static IManifestConsumerCategoryInformation LookupCategory(string categoryId)
      {
         return null;
      }

      #endregion

      public override async Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
      {
         try
         {
            var manifestConsumerType = typeof(T);
            var initializeMethod = manifestConsumerType.GetMethod("Initialize");

            // T needs a constructor that accepts this type object and TConfig; otherwise Activator
            // throws MissingMethodException.
            dynamic instance = Activator.CreateInstance(manifestConsumerType, this, config);

            if (initializeMethod != null && !initializeMethod.IsAbstract)
            {
               // Invoke wraps any exception from Initialize in a TargetInvocationException, which
               // is handled below.
               dynamic init = initializeMethod.Invoke(instance, new object[] {progress, cancellationToken});

               await init;
            }

            // Returns null if T does not implement IManifestConsumer.
            return instance as IManifestConsumer;

         }
         catch (System.AggregateException e)
         {
            if (e.InnerException != null)
            {
               throw e.InnerException;
            }

            throw;
         }
         catch (TargetInvocationException e)
         {
            if (e.InnerException != null)
            {
               // Unwraps two levels when the failure arrives as an AggregateException inside the
               // TargetInvocationException.
               if (e.InnerException is System.AggregateException)
               {
                  if (e.InnerException.InnerException != null)
                  {
                     throw e.InnerException.InnerException;
                  }
               }

               throw e.InnerException;
            }

            throw;
         }
      }
   }
}
