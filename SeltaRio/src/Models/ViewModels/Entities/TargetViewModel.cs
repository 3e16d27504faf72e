/*
 * Wraps a scan target for display: its name, its protocol mapped from the engine's protocol type,
 * its status and handle, and lookups of its disks and servers. The lookups fill in as disks are
 * added. ServerCount, DiskCount and Type are computed from the lookups on every read and have no
 * setters. For that reason, AddDisksAndServers and RemoveDisks raise PropertyChanged for those
 * properties after changing the lookups. IsIncludedIn matches this target against an engine list
 * by handle.
 */
using DotNetPLog;
using SeltaRio.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class TargetViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Keyed by disk handle; it stays null until the first disk is added, and the counts treat
        /// null as zero.
        /// </summary>
        private Dictionary<nint, Disk> _disks;
        /// <summary>
        /// Keyed by server id; it stays null until a disk that has a server is added.
        /// </summary>
        private Dictionary<uint, Server> _servers;
        private TargetStatus _status;
        /// <summary>
        /// Set only by the Target constructor. The other constructors leave it at zero, so
        /// IsIncludedIn then matches only targets whose handle is zero.
        /// </summary>
        private nint _handle;

        public TargetViewModel()
        {

        }

        public TargetViewModel(string name)
        {
            Name = name;
        }

        /// <summary>
        /// A null target yields a view model with no name, a zero handle and the default Protocol.
        /// </summary>
        public TargetViewModel(Target target) 
        {
            if (target != null)
            {
                this.Name = target.Name;
                this._handle = target.Handle;

                switch (target.Protocol)
                {
                    // VCS and BACKUP both map to VCS; every other listed type maps to its own
                    // counterpart. A type missing from this switch throws, so each new protocol
                    // type needs a case here.
                    case TargetProtocolType.VCS:
                    case TargetProtocolType.BACKUP:
                        Protocol = TargetProtocol.VCS;
                        break;
                    case TargetProtocolType.WMI:
                        Protocol = TargetProtocol.WMI;
                        break;
                    case TargetProtocolType.PING:
                        Protocol = TargetProtocol.PING;
                        break;
                    case TargetProtocolType.LINUX_SSH:
                        Protocol = TargetProtocol.SSH;
                        break;
                    case TargetProtocolType.PBSERVER:
                        Protocol = TargetProtocol.PB;
                        break;
                    case TargetProtocolType.XTREMIO:
                        Protocol = TargetProtocol.XTREMIO;
                        break;
                    case TargetProtocolType.UNITY_REST:
                        Protocol = TargetProtocol.UNITY_REST;
                        break;
                    case TargetProtocolType.VNX_REST:
                        Protocol = TargetProtocol.VNX_REST;
                        break;
                    case TargetProtocolType.EvtetoPerfCsv:
                        Protocol = TargetProtocol.EvtetoPerfCsv;
                        break;
                    case TargetProtocolType.NetAppManagementServer:
                        Protocol = TargetProtocol.NetAppManagementServer;
                        break;
                    case TargetProtocolType.NetAppStoragePerformance:
                        Protocol = TargetProtocol.NetAppStoragePerformance;
                        break;
                    case TargetProtocolType.WindowsPerfCsv:
                        Protocol = TargetProtocol.WindowsPerfCsv;
                        break;
                    case TargetProtocolType.OracleStats:
                        Protocol = TargetProtocol.OracleStats;
                        break;
                    case TargetProtocolType.BackupServer:
                        Protocol = TargetProtocol.BackupServer;
                        break;
                    case TargetProtocolType.CohesityRestApiServer:
                        Protocol = TargetProtocol.CohesityRestApiServer;
                        break;
                    case TargetProtocolType.RubrikRestApiServer:
                        Protocol = TargetProtocol.RubrikRestApiServer;
                        break;
                    case TargetProtocolType.AzureImporter:
                        Protocol = TargetProtocol.AzureImporter;
                        break;
                    case TargetProtocolType.AwsImporter:
                        Protocol = TargetProtocol.AwsImporter;
                        break;
                    case TargetProtocolType.KubernetesImporter:
                        Protocol = TargetProtocol.KubernetesImporter;
                        break;
                    case TargetProtocolType.SupportAssist:
                        Protocol = TargetProtocol.SupportAssist;
                        break;
                    default:
                        throw new InvalidOperationException("Unhandled target type: " + target.Protocol);
                }
            }
        }

        public string Name { get; set; }

        public TargetProtocol Protocol { get; set; }

        #region Computed properties
        public int ServerCount
        {
            get
            {
                if (_servers == null)
                    return 0;

                return _servers.Count;
            }
        }

        public int DiskCount
        {
            get
            {
                if (_disks == null)
                    return 0;

                return _disks.Count;
            }
        }

        /// <summary>
        /// Type is derived from a single server: null when there are no servers; otherwise
        /// HYPERVISOR if that server hosts VMs, even when it is also virtual; otherwise VIRTUAL or
        /// PHYSICAL.
        /// </summary>
        public TargetType? Type
        {
            get
            {
                if (_servers == null || _servers.Count < 1)
                    return null;

                // The dictionary is non-empty here, so this takes whichever entry it enumerates
                // first. Only non-null servers are ever added, so Value is not null.
                var server = _servers.FirstOrDefault().Value;
                if (server.HostsVMs)
                    return TargetType.HYPERVISOR;

                return server.IsVirtual ? TargetType.VIRTUAL : TargetType.PHYSICAL;
            }
        }
        #endregion

        public TargetStatus Status
        {
            get { return _status;  }
            // Status notifies on every assignment, including repeats of the same value.
            set
            {
                _status = value;
                NotifyPropertyChanged(nameof(Status));
            }
        }
        public nint Handle { get { return _handle; } }

        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns without any notification for a null or empty array. Duplicate disk handles and
        /// server ids are skipped, and the first entry is kept. For example, three disks with
        /// distinct handles, two on server 7 and one with no server, give DiskCount 3 and
        /// ServerCount 1. The three notifications are raised once, after the whole loop.
        /// </summary>
        public void AddDisksAndServers(Disk[] disks)
        {
            if (disks == null || disks.Length < 1)
                return;

            foreach (var disk in disks)
            {
                // Add the Disks to the Lookup
                if (_disks == null)
                    _disks = new Dictionary<nint, Disk>();

                if (!_disks.ContainsKey(disk.Handle))
                    _disks.Add(disk.Handle, disk);

                // A disk without a server is counted only in the disk lookup. A name already set,
                // including one given to the constructor, is kept.
                if (disk.Server != null)
                {
                    // Add the name based on the first server name. Not pretty, but what are you gonna do?
                    if (string.IsNullOrEmpty(Name))
                        Name = disk.Server.Name;

                    if (_servers == null)
                        _servers = new Dictionary<uint, Server>();

                    if (!_servers.ContainsKey(disk.Server.Id))
                        _servers.Add(disk.Server.Id, disk.Server);
                }
            }

            NotifyPropertyChanged(nameof(ServerCount));
            NotifyPropertyChanged(nameof(DiskCount));
            NotifyPropertyChanged(nameof(Type));
        }

        /// <summary>
        /// Only the disk lookup shrinks; servers stay, so ServerCount and Type keep their values
        /// even when every disk of a server is removed. Handles not present are ignored. DiskCount
        /// is raised even if nothing was removed.
        /// </summary>
        public void RemoveDisks(Disk[] disks)
        {
            if (disks == null || _disks == null)
                return;

            foreach (var disk in disks)
            {
                if (_disks.ContainsKey(disk.Handle))
                    _disks.Remove(disk.Handle);
            }

            NotifyPropertyChanged(nameof(DiskCount));
        }

        /// <summary>
        /// A null or empty list gives false; otherwise the result is true when any entry has the
        /// same handle as this target.
        /// </summary>
        public bool IsIncludedIn(List<Target> engineTargets)
        {
            if (engineTargets == null || engineTargets.Count < 1)
                return false;

            return engineTargets.FirstOrDefault(x => x.Handle == _handle) != null;
        }
        #endregion
    }
}
