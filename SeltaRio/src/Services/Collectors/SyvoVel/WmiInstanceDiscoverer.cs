/*
 * Lists SQL Server instance names on a host over WMI. It first finds the SQL Server management
 * namespace under root\Microsoft\sqlserver. It then queries SqlService objects of one service type
 * in that namespace and returns their names.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.AssetType.SqlServer.WmiHelper;
using GartaTro.AssetType.SqlServer.WmiHelper.Models;
using GartaTro.Collector.Common.Helper;
using SeltaRio.Services.Collectors.SyvoVel.Interfaces;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public class WmiInstanceDiscoverer : IWmiInstanceDiscoverer
    {
        public IEnumerable<string> GetInstances(WmiConnectionOptions wmiConnectionOptions)
        {
            Enforce.NotNull(wmiConnectionOptions, nameof(wmiConnectionOptions));

            string sqlNameSpaceSearchPath = GetExistingSqlNameSpace(wmiConnectionOptions);
            var wmiSearcher = new WMISearcher(sqlNameSpaceSearchPath, wmiConnectionOptions);

            IEnumerable<InstanceInfo> instances = wmiSearcher.Query<InstanceInfo>("SELECT * FROM SqlService where SQLServiceType = '1'");

            // Names are projected lazily, so the query result is consumed only when the caller
            // enumerates it.
            return instances.Select(o => o.Name);
        }

        private static string GetExistingSqlNameSpace(WmiConnectionOptions config)
        {
            string sqlNamespace = @"ComputerManagement";
            string wmiNamespaceSearchPath = @"root\Microsoft\sqlserver";

            WMISearcher searcher = new WMISearcher(wmiNamespaceSearchPath, config);

            IEnumerable<string> namespaces = searcher.GetNamespaces();

            // Takes the first namespace starting with ComputerManagement, e.g.
            // ComputerManagement15 gives root\Microsoft\sqlserver\ComputerManagement15. If none
            // matches, the returned path ends with a bare backslash.
            string existingNamespace = namespaces.FirstOrDefault(r => r.StartsWith(sqlNamespace));

            return $@"{wmiNamespaceSearchPath}\{existingNamespace}";
        }
    }
}
