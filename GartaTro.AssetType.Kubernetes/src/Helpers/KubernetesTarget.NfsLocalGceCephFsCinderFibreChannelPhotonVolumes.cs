/*
 * The persistent volume types that Run hands on and no other piece parses: NFS, local, GCE disk,
 * CephFS, Cinder, Fibre Channel and Photon disks. Each follows the other PV parsers: volumes already
 * in the inventory (by Uid) are skipped, the common fields come from GetPersistentVolume, and the
 * new items are appended to the inventory list once every item is built.
 */
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GartaTro.AssetType.Kubernetes.Helpers
{
    public partial class KubernetesTarget
    {
        private void GetKubernetesNfsPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting NFS PV data for host {_config.ServerAddress}...");
            var persistentVolumes = new List<KubernetesNfsPersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    if (_inventory.NfsPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }
                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - Starting to build KubernetesNfsPersistentVolume for {item.Metadata?.Name} ...");
                    var persistentVolume = GetPersistentVolume<KubernetesNfsPersistentVolume>(cluster, item);
                    if (item.Spec?.Nfs != null)
                    {
                        persistentVolume.VolumeSource = "NFS";
                        persistentVolume.FsType = item.Spec.Nfs.FsType;
                        persistentVolume.Server = item.Spec.Nfs.Server;
                        persistentVolume.ReadOnly = item.Spec.Nfs.ReadOnly;
                    }
                    persistentVolumes.Add(persistentVolume);
                }
                _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting NFS PV information for host {_config.ServerAddress}...");
                _inventory.NfsPersistentVolumes = _inventory.NfsPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: NFS for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

        private void GetKubernetesLocalPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting Local PV data for host {_config.ServerAddress}...");
            var persistentVolumes = new List<KubernetesLocalPersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    if (_inventory.LocalPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }
                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - Starting to build KubernetesLocalPersistentVolume for {item.Metadata?.Name} ...");
                    var persistentVolume = GetPersistentVolume<KubernetesLocalPersistentVolume>(cluster, item);
                    if (item.Spec?.Local != null)
                    {
                        persistentVolume.VolumeSource = "Local";
                        persistentVolume.FsType = item.Spec.Local.FsType;
                        persistentVolume.Path = item.Spec.Local.Path;
                    }
                    persistentVolumes.Add(persistentVolume);
                }
                _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting Local PV information for host {_config.ServerAddress}...");
                _inventory.LocalPersistentVolumes = _inventory.LocalPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: Local for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

        private void GetKubernetesGceDiskPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting GCE Disk PV data for host {_config.ServerAddress}...");
            var persistentVolumes = new List<KubernetesGceDiskPersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    if (_inventory.GceDiskPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }
                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - Starting to build KubernetesGceDiskPersistentVolume for {item.Metadata?.Name} ...");
                    var persistentVolume = GetPersistentVolume<KubernetesGceDiskPersistentVolume>(cluster, item);
                    if (item.Spec?.GcePersistentDisk != null)
                    {
                        persistentVolume.VolumeSource = "GCE Disk";
                        persistentVolume.FsType = item.Spec.GcePersistentDisk.FsType;
                        persistentVolume.PdName = item.Spec.GcePersistentDisk.PdName;
                        persistentVolume.Partition = item.Spec.GcePersistentDisk.Partition;
                        persistentVolume.ReadOnly = item.Spec.GcePersistentDisk.ReadOnly;
                    }
                    persistentVolumes.Add(persistentVolume);
                }
                _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting GCE Disk PV information for host {_config.ServerAddress}...");
                _inventory.GceDiskPersistentVolumes = _inventory.GceDiskPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: GCE Disk for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

        private void GetKubernetesCephFsPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting CephFs PV data for host {_config.ServerAddress}...");
            var persistentVolumes = new List<KubernetesCephfsPersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    if (_inventory.CephfsPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }
                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - Starting to build KubernetesCephfsPersistentVolume for {item.Metadata?.Name} ...");
                    var persistentVolume = GetPersistentVolume<KubernetesCephfsPersistentVolume>(cluster, item);
                    if (item.Spec?.CephFs != null)
                    {
                        persistentVolume.VolumeSource = "CephFs";
                        persistentVolume.Path = item.Spec.CephFs.Path;
                        persistentVolume.ReadOnly = item.Spec.CephFs.ReadOnly;
                    }
                    persistentVolumes.Add(persistentVolume);
                }
                _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting CephFs PV information for host {_config.ServerAddress}...");
                _inventory.CephfsPersistentVolumes = _inventory.CephfsPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: CephFs for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

        private void GetKubernetesCinderPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting Cinder PV data for host {_config.ServerAddress}...");
            var persistentVolumes = new List<KubernetesCinderPersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    if (_inventory.CinderPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }
                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - Starting to build KubernetesCinderPersistentVolume for {item.Metadata?.Name} ...");
                    var persistentVolume = GetPersistentVolume<KubernetesCinderPersistentVolume>(cluster, item);
                    if (item.Spec?.Cinder != null)
                    {
                        persistentVolume.VolumeSource = "Cinder";
                        persistentVolume.FsType = item.Spec.Cinder.FsType;
                        persistentVolume.VolumeId = item.Spec.Cinder.VolumeId;
                        persistentVolume.ReadOnly = item.Spec.Cinder.ReadOnly;
                    }
                    persistentVolumes.Add(persistentVolume);
                }
                _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting Cinder PV information for host {_config.ServerAddress}...");
                _inventory.CinderPersistentVolumes = _inventory.CinderPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: Cinder for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

        private void GetKubernetesFibreChannelPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting FibreChannel PV data for host {_config.ServerAddress}...");
            var persistentVolumes = new List<KubernetesFibreChannelPersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    if (_inventory.FibreChannelPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }
                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - Starting to build KubernetesFibreChannelPersistentVolume for {item.Metadata?.Name} ...");
                    var persistentVolume = GetPersistentVolume<KubernetesFibreChannelPersistentVolume>(cluster, item);
                    if (item.Spec?.FibreChannel != null)
                    {
                        persistentVolume.VolumeSource = "FibreChannel";
                        persistentVolume.FsType = item.Spec.FibreChannel.FsType;
                        persistentVolume.Lun = item.Spec.FibreChannel.Lun;
                        persistentVolume.ReadOnly = item.Spec.FibreChannel.ReadOnly;
                        persistentVolume.TargetWWNs = string.Join(",", item.Spec.FibreChannel.TargetWwns ?? new List<string>());
                        persistentVolume.WWIDS = string.Join(",", item.Spec.FibreChannel.Wwids ?? new List<string>());
                    }
                    persistentVolumes.Add(persistentVolume);
                }
                _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting FibreChannel PV information for host {_config.ServerAddress}...");
                _inventory.FibreChannelPersistentVolumes = _inventory.FibreChannelPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: FibreChannel for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

        private void GetKubernetesPhotonPdPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting Photon Persistent Disk PV data for host {_config.ServerAddress}...");
            var persistentVolumes = new List<KubernetesPhotonPdPersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    if (_inventory.PhotonPdVolumePersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }
                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - Starting to build KubernetesPhotonPdPersistentVolume for {item.Metadata?.Name} ...");
                    var persistentVolume = GetPersistentVolume<KubernetesPhotonPdPersistentVolume>(cluster, item);
                    if (item.Spec?.PhotonPersistentDisk != null)
                    {
                        persistentVolume.VolumeSource = "Photon Persistent Disk";
                        persistentVolume.FsType = item.Spec.PhotonPersistentDisk.FsType;
                        persistentVolume.PdId = item.Spec.PhotonPersistentDisk.PdId;
                    }
                    persistentVolumes.Add(persistentVolume);
                }
                _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting Photon Persistent Disk PV information for host {_config.ServerAddress}...");
                _inventory.PhotonPdVolumePersistentVolumes = _inventory.PhotonPdVolumePersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: Photon Persistent Disk for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

    }
}
