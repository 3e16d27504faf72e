/*
 * Runs WMI queries against a ManagementScope that the constructor builds and every call then uses,
 * and turns each returned ManagementObject into a typed model or a dynamic object through
 * TypeHelper. Typed queries without text build a SELECT from the class name and property list that
 * TypeHelper derives from T; the others run the caller's text as given. Each async method only
 * runs its blocking partner on the thread pool, and all rows are copied into a list before the
 * searcher and collection are disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Performance;

namespace GartaTro.AssetType.SqlServer.WmiHelper
{
    /// <summary>
    /// Each query has a blocking form and an async form; the forms without query text derive the
    /// query from T.
    /// </summary>
    public interface IWMISearcher
    {
        ManagementScope Scope { get; set; }

        Task<IEnumerable<object>> QueryAsync(string query);

        IEnumerable<object> Query(string query);

        Task<IEnumerable<T>> QueryAsync<T>();

        IEnumerable<T> Query<T>();

        Task<T> QueryFirstOrDefaultAsync<T>();

        T QueryFirstOrDefault<T>();

        Task<T> QueryFirstOrDefaultAsync<T>(string query);

        T QueryFirstOrDefault<T>(string query);

        Task<IEnumerable<T>> QueryAsync<T>(string query);

        IEnumerable<T> Query<T>(string query);

        IEnumerable<string> GetNamespaces();
    }

    public class WMISearcher : IWMISearcher
    {
        public ManagementScope Scope { get; set; }

        /// <summary>
        /// Uses the scope path exactly as given and requests impersonation of the calling identity,
        /// sending no explicit credentials.
        /// </summary>
        public WMISearcher(string scope)
        {
            Scope = new ManagementScope(scope)
            {
                Options = new ConnectionOptions
                {
                    Impersonation = ImpersonationLevel.Impersonate
                }
            };
        }

        public WMISearcher(string scope, WmiConnectionOptions config)
        {
            // https://msdn.microsoft.com/en-us/library/system.management.connectionoptions.authority.aspx
            if (config.OverrideAuthentication)
            {
                // Prefixes the namespace with the host, so Host DB1 and scope root\CimV2 give
                // \\DB1\root\CimV2, and has WMI authenticate Username and Password through NTLM in
                // Domain.
                Scope = new ManagementScope($"\\\\{config.Host}\\{scope}")
                {
                    Options = new ConnectionOptions
                    {
                        Impersonation = ImpersonationLevel.Impersonate,
                        Authentication = AuthenticationLevel.Default,
                        Authority = $"NTLMDOMAIN:{config.Domain}",
                        Username = config.Username,
                        Password = config.Password
                    }
                };
            }
            else
            {
                Scope = new ManagementScope(scope)
                {
                    Options = new ConnectionOptions
                    {
                        Impersonation = ImpersonationLevel.Impersonate
                    }
                };
            }
        }

        /// <summary>
        /// Loads every row as a dynamic object through TypeHelper.LoadDynamicObject, keeping result
        /// order; a query with no rows gives an empty list, never null.
        /// </summary>
        public IEnumerable<object> Query(string query)
        {
            List<object> list = new List<object>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(Scope, new ObjectQuery(query)))
            {
                using (var resultCollection = searcher.Get())
                {
                    foreach (var result in resultCollection)
                    {
                        dynamic asset = TypeHelper.LoadDynamicObject((ManagementObject)result);
                        list.Add(asset);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Lists only the direct child namespaces of the scope's namespace, read from the Name of
        /// each __namespace instance; it does not recurse.
        /// </summary>
        public IEnumerable<string> GetNamespaces()
        {
            try
            {
                List<string> namespaces = new List<string>();
                using (ManagementClass nsClass = new ManagementClass(
                    this.Scope,
                    new ManagementPath("__namespace"),
                    null))
                using (ManagementObjectCollection instances = nsClass.GetInstances())
                {
                    // Enumerate instances of __namespace in the current scope
                    namespaces.AddRange(instances.Cast<ManagementObject>().Select(ns => ns["Name"].ToString()));
                }
                return namespaces;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Runs Query on the thread pool; the WMI call inside still blocks that pool thread.
        /// </summary>
        public async Task<IEnumerable<object>> QueryAsync(string query)
        {
            return await Task.Run(() => Query(query));
        }

        /// <summary>
        /// TypeHelper derives both the class name and the select list from T, so the generated
        /// query changes whenever T's mapping changes.
        /// </summary>
        public IEnumerable<T> Query<T>()
        {
            List<T> list = new List<T>();
            string className = TypeHelper.GetClassName(typeof(T));

            // Both parts go into the WQL text unescaped, so together they must form a valid
            // SELECT.
            string queryStr = $"SELECT {TypeHelper.GetPropertiesToSearch(typeof(T))} FROM {className}";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(Scope, new ObjectQuery(queryStr)))
            {
                using (ManagementObjectCollection resultCollection = searcher.Get())
                {
                    foreach (var result in resultCollection)
                    {
                        // Each row becomes a new T; the cast throws InvalidCastException if
                        // LoadObject returns any other type.
                        T asset = (T)TypeHelper.LoadObject((ManagementObject)result, typeof(T));
                        list.Add(asset);
                    }
                }
            }

            return list;
        }

        public async Task<IEnumerable<T>> QueryAsync<T>()
        {
            // The method group binds to Task.Run's Func overload, so the whole list is built on a
            // pool thread.
            return await Task.Run(Query<T>);
        }

        public async Task<T> QueryFirstOrDefaultAsync<T>()
        {
            return await Task.Run(QueryFirstOrDefault<T>);
        }

        /// <summary>
        /// Runs the same generated query as Query&lt;T&gt;() but loads only the first row, leaving
        /// the loop right after it.
        /// </summary>
        public T QueryFirstOrDefault<T>()
        {
            object obj = null;
            string className = TypeHelper.GetClassName(typeof(T));

            string queryStr = $"SELECT {TypeHelper.GetPropertiesToSearch(typeof(T))} FROM {className}";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(Scope, new ObjectQuery(queryStr)))
            {
                using (ManagementObjectCollection resultCollection = searcher.Get())
                {
                    foreach (var result in resultCollection)
                    {
                        obj = (T)TypeHelper.LoadObject((ManagementObject)result, typeof(T));
                        break;
                    }
                }
            }

            // With no rows obj stays null: a reference type T gets null, while a value type T
            // makes the unboxing cast throw NullReferenceException.
            return (T)obj;
        }

        public async Task<T> QueryFirstOrDefaultAsync<T>(string query)
        {
            return await Task.Run(() => QueryFirstOrDefault<T>(query));
        }

        /// <summary>
        /// Here the caller's text fixes the class and columns; T only decides how the first row is
        /// loaded, and a query with no rows behaves as in the parameterless form.
        /// </summary>
        public T QueryFirstOrDefault<T>(string query)
        {
            object obj = null;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(Scope, new ObjectQuery(query)))
            {
                using (ManagementObjectCollection resultCollection = searcher.Get())
                {
                    foreach (var result in resultCollection)
                    {
                        obj = (T)TypeHelper.LoadObject((ManagementObject)result, typeof(T));
                        break;
                    }
                }
            }

            return (T)obj;
        }

        /// <summary>
        /// The caller's query picks the class and columns; every row is loaded into a new T, and a
        /// query with no rows gives an empty list.
        /// </summary>
        public IEnumerable<T> Query<T>(string query)
        {
            List<T> list = new List<T>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(Scope, new ObjectQuery(query)))
            {
                using (ManagementObjectCollection resultCollection = searcher.Get())
                {
                    foreach (var result in resultCollection)
                    {
                        T asset = (T)TypeHelper.LoadObject((ManagementObject)result, typeof(T));
                        list.Add(asset);
                    }
                }
            }

            return list;
        }

        public async Task<IEnumerable<T>> QueryAsync<T>(string query)
        {
            return await Task.Run(() => Query<T>(query));
        }
    }
}
