/*
 * Reads per-disk activity counters from a local or remote host through WMI, using the formatted
 * physical-disk performance class. The constructor validates the options, prepares the query once
 * and builds one ManagementScope, either under the caller's current identity or with explicit NTLM
 * domain credentials. Each ReadDiskActivityInfo call opens a new searcher over that shared scope
 * and query. It turns every returned row into a DiskActivityInfo stamped with the current UTC
 * time. It then disposes the searcher, the result collection and each row.
 */
using System;
using System.Collections.Generic;
using System.Management;
using GartaTro.Collector.Common.Helper;

namespace GartaTro.AssetType.SqlServer.Performance
{
    public class WmiDiskActivityReader : IDiskActivityReader
    {
        private const string NullOrWhitespaceMessage = "cannot be null or whitespace";

        private const string Query = @"SELECT 
                                            Name, 
                                            DiskReadsPerSec, 
                                            DiskWritesPerSec, 
                                            DiskReadBytesPerSec,
                                            DiskWriteBytesPerSec  
                                        FROM 
                                            Win32_PerfFormattedData_PerfDisk_PhysicalDisk";

        private readonly ManagementScope _connection;


        private readonly ObjectQuery _query;

        public WmiDiskActivityReader(WmiConnectionOptions config)
        {
            Enforce.NotNull(config, nameof(config));
            // Host is required in both branches because it forms the namespace path of the scope.
            Enforce.NotNullOrWhitespace(config.Host, $"{nameof(config.Host)} {NullOrWhitespaceMessage}");
            _query = new ObjectQuery(Query);
            _connection = GetManagementScope(config);
        }

        private ManagementScope GetManagementScope(WmiConnectionOptions config)
        {
            // When override is off, Username, Password and Domain are ignored and not validated,
            // and the connection runs under the current process identity.
            if (!config.OverrideAuthentication)
            {
                return GetSimpleManagementScope(config.Host);
            }

            return GetCredentialsOverrideManagementScope(config);
        }

        private static ManagementScope GetSimpleManagementScope(string host)
        {
            // For a host "db01" the path is \\db01\root\CIMV2.
            var path = @"\\" + host + @"\root\CIMV2";
            return new ManagementScope(path);
        }

        /// <summary>
        /// All three credential fields must be non-blank here, and the domain is passed with the
        /// NTLMDOMAIN: prefix as the scope's authority.
        /// </summary>
        private static ManagementScope GetCredentialsOverrideManagementScope(WmiConnectionOptions config)
        {
            Enforce.NotNullOrWhitespace(config.Username, $"{nameof(config.Username)} {NullOrWhitespaceMessage}");
            Enforce.NotNullOrWhitespace(config.Password, $"{nameof(config.Password)} {NullOrWhitespaceMessage}");
            Enforce.NotNullOrWhitespace(config.Domain, $"{nameof(config.Domain)} {NullOrWhitespaceMessage}");

            var connectionOptions = new ConnectionOptions
            {
                Username = config.Username,
                Password = config.Password,
                Authority = "NTLMDOMAIN:" + config.Domain,
                EnablePrivileges = true,
                Impersonation = ImpersonationLevel.Impersonate
            };

            var path = @"\\" + config.Host + @"\root\CIMV2";
            return new ManagementScope(path, connectionOptions);
        }

        public virtual IList<DiskActivityInfo> ReadDiskActivityInfo()
        {
            // The searcher is disposed only after GetDisksInfo has copied every row into a plain
            // list, so callers never hold live WMI objects.
            using (var searcher = GetSearcher())
            {
                return GetDisksInfo(searcher);
            }
        }

        protected ManagementObjectSearcher GetSearcher()
        {
            return new ManagementObjectSearcher(_connection, _query);
        }

        private IList<DiskActivityInfo> GetDisksInfo(ManagementObjectSearcher searcher)
        {
            var disksInfo = new List<DiskActivityInfo>();

            using (ManagementObjectCollection disks = searcher.Get())
            {
                // A missing property makes ToString throw, and a value that doesn't fit uint or
                // ulong makes Parse throw; either aborts the whole read with no partial list
                // returned.
                foreach (ManagementBaseObject diskInfo in disks)
                {
                    using (diskInfo)
                    {
                        disksInfo.Add(new DiskActivityInfo
                        {
                            DiskName = diskInfo["Name"].ToString(),
                            ReadsPerSecond = uint.Parse(diskInfo["DiskReadsPerSec"].ToString()),
                            WritesPerSecond = uint.Parse(diskInfo["DiskWritesPerSec"].ToString()),
                            ReadBytesPerSecond = ulong.Parse(diskInfo["DiskReadBytesPerSec"].ToString()),
                            WriteBytesPerSecond = ulong.Parse(diskInfo["DiskWriteBytesPerSec"].ToString()),
                            Timestamp = DateTimeOffset.UtcNow
                        });
                    }
                }
            }

            return disksInfo;
        }
    }
}
