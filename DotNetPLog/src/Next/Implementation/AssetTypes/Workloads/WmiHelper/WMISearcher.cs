/*
 * Runs WMI queries against one ManagementScope that a constructor builds. The scope is either the
 * given path with impersonation, or, when authentication is overridden, the path on a named host
 * with NTLM domain credentials. Rows come back as dynamic objects through LoadDynamicObject or as
 * a model type through LoadObject. For model-only queries, TypeHelper supplies the class name and
 * property list for a SELECT. Every query buffers all rows into a list before the searcher and
 * collection are disposed, and each async method just runs its synchronous counterpart on the
 * thread pool.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using static DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.TypeHelper;
using System.Threading.Tasks;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper
{
    public class WMISearcher : IWMISearcher
    {
        public ManagementScope Scope { get; set; }

        /// <summary>
        /// Uses the scope path as given, with impersonation and no username, so the connection runs
        /// under the current process identity.
        /// </summary>
        public WMISearcher(string scope)
        {
            Scope = new ManagementScope(scope);

            Scope.Options = new ConnectionOptions()
            {
                Impersonation = ImpersonationLevel.Impersonate
            };
        }

        public WMISearcher(string scope, WmiConnectionOptions config)
        {
            // The config must not be null, since its flag is read before either branch. With the
            // override, host srv1 and scope root\CimV2 give \\srv1\root\CimV2, and the credentials
            // go into the options with Authority NTLMDOMAIN: followed by the domain.
            if (config.OverrideAuthentication)
            {

                Scope = new ManagementScope($"\\\\{config.Host}\\{scope}");

                Scope.Options = new ConnectionOptions()
                {
                    Impersonation = ImpersonationLevel.Impersonate,
                    Authentication = AuthenticationLevel.Default,
                    Authority = $"NTLMDOMAIN:{config.Domain}",
                    Username = config.Username,
                    Password = config.Password
                };
            }
            else
            {
                // Without the override, the host and credentials in config are ignored and the
                // result matches the single-argument constructor.
                Scope = new ManagementScope(scope);

                Scope.Options = new ConnectionOptions()
                {
                    Impersonation = ImpersonationLevel.Impersonate
                };
            }
            
        }

        /// <summary>
        /// Runs caller-written WQL and converts each row with LoadDynamicObject; because rows are
        /// buffered into a list, a query with no matches returns an empty list rather than null.
        /// </summary>
        public IEnumerable<dynamic> Query(string query)
        {
            List<dynamic> dynamics = new List<dynamic>();
            
            using (var mos = new ManagementObjectSearcher(Scope, new ObjectQuery(query)))
            using (var data = mos.Get())
            {
                foreach (var item in data)
                {
                    dynamic val = LoadDynamicObject((ManagementObject)item);
                    dynamics.Add(val);
                }
            }
            
            return dynamics;
        }

        /// <summary>
        /// Gets the list of all namespaces at scope and will return
        /// a list of them 
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetNamespaces()
        {
            try
            {
                List<string> namespaces = new List<string>();
                // Instances of the __namespace system class in a scope are its direct child
                // namespaces only, so nested namespaces below those are not listed.
                using (ManagementClass nsClass = new ManagementClass(Scope, new ManagementPath("__namespace"), null))
                using (ManagementObjectCollection instances = nsClass.GetInstances())
                {
                    // Each Name is a short child name, such as CimV2 under root, not a full path.
                    namespaces.AddRange(instances.Cast<ManagementObject>()
                                                .Select(ns => ns["Name"].ToString()));
                }

                return namespaces;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the blocking query on a thread-pool thread, so awaiting callers are not blocked;
        /// query exceptions surface at the await.
        /// </summary>
        public async Task<IEnumerable<dynamic>> QueryAsync(string query)
        {
            return await Task.Run(() => { return Query(query); });
        }

        /// <summary>
        /// Builds SELECT properties FROM class from T alone, using TypeHelper for both parts, then
        /// maps every row through LoadObject and casts it to T.
        /// </summary>
        public IEnumerable<T> Query<T>()
        {
            List<T> searchedObjects = new List<T>();
            Type classType = typeof(T);

            string className = TypeHelper.GetClassName(classType);
            //Type's Properties
            string comaSeparatedPropertyNames = TypeHelper.GetPropertiesToSearch(classType);
            string select = $"SELECT {comaSeparatedPropertyNames} FROM {className}";

            using (var mos = new ManagementObjectSearcher(Scope, new ObjectQuery(select)))
            using (var data = mos.Get())
            {
                foreach (var item in data)
                {
                    T val = (T)LoadObject((ManagementObject)item, classType);
                    searchedObjects.Add(val);
                }
            }

            return searchedObjects;
        }

        public async Task<IEnumerable<T>> QueryAsync<T>()
        {
            return await Task.Run(() => { return Query<T>(); });
        }

        /// <summary>
        /// Async wrapper that runs the parameterless QueryFirstOrDefault on the thread pool.
        /// </summary>
        public async Task<T> QueryFirstOrDefaultAsync<T>()
        {
            return await Task.Run(() => { return QueryFirstOrDefault<T>(); });
        }

        /// <summary>
        /// Issues the same generated SELECT as Query&lt;T&gt; but keeps only the first row WMI
        /// returns; with no rows, val stays a dynamic null, so T is expected to be a reference
        /// type.
        /// </summary>
        public T QueryFirstOrDefault<T>()
        {
            dynamic val = null;

            Type classType = typeof(T);

            string className = TypeHelper.GetClassName(classType);
            //Type's Properties
            string comaSeparatedPropertyNames = TypeHelper.GetPropertiesToSearch(classType);
            string select = $"SELECT {comaSeparatedPropertyNames} FROM {className}";

            using (var mos = new ManagementObjectSearcher(Scope, new ObjectQuery(select)))
            using (var data = mos.Get())
            {
                foreach (var item in data)
                {
                    val = (T)LoadObject((ManagementObject)item, classType);
                    // Leaves the loop after the first row; the using blocks still dispose the
                    // collection and searcher.
                    break;
                }
            }

            return val;
        }

        /// <summary>
        /// Async wrapper for the query-text overload below.
        /// </summary>
        public async Task<T> QueryFirstOrDefaultAsync<T>(string query)
        {
            return await Task.Run(() => { return QueryFirstOrDefault<T>(query); });
        }

        /// <summary>
        /// Maps the first row of caller-written WQL to T instead of building the query from T's
        /// attributes; the query text, not T, chooses the class and columns.
        /// </summary>
        public T QueryFirstOrDefault<T>(string query)
        {
            dynamic val = null;

            using (var mos = new ManagementObjectSearcher(Scope, new ObjectQuery(query)))
            using (var data = mos.Get())
            {
                foreach (var item in data)
                {
                    val = (T)LoadObject((ManagementObject)item, typeof(T));
                    break;
                }
            }

            return val;
        }

        /// <summary>
        /// Maps every row of caller-written WQL to T, returning an empty list when nothing matches.
        /// </summary>
        public IEnumerable<T> Query<T>(string query)
        {
            List<T> searchedObjects = new List<T>();

            using (var mos = new ManagementObjectSearcher(Scope, new ObjectQuery(query)))
            using (var data = mos.Get())
            {
                foreach (var item in data)
                {
                    T val = (T)LoadObject((ManagementObject)item, typeof(T));
                    searchedObjects.Add(val);
                }
            }

            return searchedObjects;
        }

        /// <summary>
        /// Async wrapper that runs Query&lt;T&gt;(query) on the thread pool.
        /// </summary>
        public async Task<IEnumerable<T>> QueryAsync<T>(string query)
        {
            return await Task.Run(() => { return Query<T>(query); });
        }
    }
}
