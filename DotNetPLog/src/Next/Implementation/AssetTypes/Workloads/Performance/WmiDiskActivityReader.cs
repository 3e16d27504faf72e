/*
 * Reads per-disk I/O rates from the WMI formatted physical-disk performance class on a local or
 * remote host and returns one DiskActivityInfo per row. The constructor validates the options and
 * builds a reusable query and a ManagementScope. The scope uses either the caller's own identity
 * or explicit domain credentials. Each ReadDiskActivityInfo call creates a fresh searcher over
 * that shared scope and query, copies every returned row into plain objects and disposes the WMI
 * objects before returning.
 */
using Collector.Next;
using System;
using System.Collections.Generic;
using System.Management;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance
{
    public class WmiDiskActivityReader : IDiskActivityReader
    {
        private const string NullOrWhitespaceMessage = "cannot be null or whitespace";
        /// <summary>
        /// The formatted class reports rates already computed by WMI, so each value is a per-second
        /// figure and no earlier sample or base counter is needed.
        /// </summary>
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

        /// <summary>
        /// Host is required in every case, while Username, Password and Domain are checked only
        /// when authentication is overridden. Building the scope does not contact the host, so an
        /// unreachable host or bad credentials show up on the first read.
        /// </summary>
        public WmiDiskActivityReader(WmiConnectionOptions config)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, $"Host {NullOrWhitespaceMessage}");
            _query = new ObjectQuery(Query);
            _connection = GetManagementScope(config);
        }

        private ManagementScope GetManagementScope(WmiConnectionOptions config)
        {
            if (config.OverrideAuthentication == false)
            {
                return GetSimpleManagementScope(config.Host);
            }

            return GetCredentialsOverrideManagementScope(config);
        }

        private static ManagementScope GetSimpleManagementScope(string host)
        {
            return new ManagementScope($@"\\{host}\root\CIMV2");
        }

        private static ManagementScope GetCredentialsOverrideManagementScope(WmiConnectionOptions config)
        {
            Enforce.NotNullOrWhitespace(config.Username, $"Username {NullOrWhitespaceMessage}");
            Enforce.NotNullOrWhitespace(config.Password, $"Password {NullOrWhitespaceMessage}");
            Enforce.NotNullOrWhitespace(config.Domain, $"Domain {NullOrWhitespaceMessage}");

            // The authority takes the NTLMDOMAIN:<domain> form that WMI uses for NTLM, and
            // impersonation lets the remote provider act under these credentials.
            var connectionOptions = new ConnectionOptions
            {
                Username = config.Username,
                Password = config.Password,
                Authority = $"NTLMDOMAIN:{config.Domain}",
                EnablePrivileges = true,
                Impersonation = ImpersonationLevel.Impersonate
            };
            return new ManagementScope($@"\\{config.Host}\root\CIMV2", connectionOptions);
        }

        public virtual IList<DiskActivityInfo> ReadDiskActivityInfo()
        {
            using (var searcher = GetSearcher())
            {
                return GetDisksInfo(searcher);
            }
        }

        protected ManagementObjectSearcher GetSearcher()
        {
            return new ManagementObjectSearcher(_connection, _query);
        }

        /// <summary>
        /// The list is fully built before the collection and searcher are disposed, so callers hold
        /// no live WMI objects. Each value is read as text and then parsed. A missing property
        /// makes ToString throw, and text outside the uint or ulong range makes Parse throw; either
        /// ends the whole read. Each row gets its own UtcNow timestamp rather than one shared per
        /// query.
        /// </summary>
        private IList<DiskActivityInfo> GetDisksInfo(ManagementObjectSearcher searcher)
        {
            var result = new List<DiskActivityInfo>();
            using (ManagementObjectCollection disks = searcher.Get())
            {
                foreach (ManagementBaseObject disk in disks)
                {
                    using (disk)
                    {
                        result.Add(new DiskActivityInfo()
                        {
                            DiskName = disk["Name"].ToString(),
                            ReadsPerSecond = uint.Parse(disk["DiskReadsPerSec"].ToString()),
                            WritesPerSecond = uint.Parse(disk["DiskWritesPerSec"].ToString()),
                            ReadBytesPerSecond = ulong.Parse(disk["DiskReadBytesPerSec"].ToString()),
                            WriteBytesPerSecond = ulong.Parse(disk["DiskWriteBytesPerSec"].ToString()),
                            Timestamp = DateTimeOffset.UtcNow,
                        });
                    }
                }
            }

            return result;
        }
    }

    public class WmiConnectionOptions
    {
        public bool OverrideAuthentication { get; set; }
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
    }
}
