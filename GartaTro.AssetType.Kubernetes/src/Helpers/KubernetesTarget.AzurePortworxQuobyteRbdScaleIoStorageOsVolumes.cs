using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using AutoMapper;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.ExcelGeneration;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Kubernetes.Helpers
{
    public partial class KubernetesTarget
    {
        #region Get Kubernetes Persistent Volume Type Data

        private void GetKubernetesAzureDiskPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items,
            string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any()) return;

            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting Azure Disk PV data for host {_config.ServerAddress}...");

            var theAzureDiskPvs = new List<KubernetesAzureDiskPersistentVolume>();
            try
            {
                foreach (var pv in items)
                {
                    if (_inventory.AzureDiskPersistentVolumes.Any(x =>
                        x.Uid.Equals(pv.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug,
                            $"KubernetesAdapter - detected this item {pv.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug,
                        $"KubernetesAdapter - Starting to build AzureDiskKubernetesPersistentVolume for {pv.Metadata?.Name} ...");

                    var pvObject = GetPersistentVolume<KubernetesAzureDiskPersistentVolume>(cluster, pv);

                    if (pv.Spec?.AzureDisk != null)
                    {
                        pvObject.VolumeSource = "Azure Disk";
                        pvObject.FsType = pv.Spec?.AzureDisk?.FsType;
                        pvObject.CachingMode = pv.Spec?.AzureDisk?.CachingMode;
                        pvObject.ReadOnly = pv.Spec?.AzureDisk?.ReadOnly;
                        pvObject.DiskName = pv.Spec?.AzureDisk?.DiskName;
                        pvObject.DiskURI = pv.Spec?.AzureDisk?.DiskUri;
                        pvObject.Kind = pv.Spec?.AzureDisk?.Kind;
                    }

                    theAzureDiskPvs.Add(pvObject);
                }

                _trace.Log(LogLevel.Info,
                    $"KubernetesAdapter - END Collecting Azure Disk PV information for host {_config.ServerAddress}...");

                _inventory.AzureDiskPersistentVolumes = _inventory.AzureDiskPersistentVolumes.Concat(theAzureDiskPvs).ToList();
            }
            catch (Exception e)
            {
                _trace.Log(LogLevel.Error,
                    $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: Azure Disk for host {_config.ServerAddress}...Exception: {e}");
            }
        }
        
        private void GetKubernetesAzureFilePersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items,
            string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any()) return;

            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting Azure File PV data for host {_config.ServerAddress}...");

            var theAzureFilePvs = new List<KubernetesAzureFilePersistentVolume>();
            try
            {
                foreach (var pv in items)
                {
                    if (_inventory.AzureFilePersistentVolumes.Any(x =>
                        x.Uid.Equals(pv.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug,
                            $"KubernetesAdapter - detected this item {pv.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug,
                        $"KubernetesAdapter - Starting to build KubernetesAzureFilePersistentVolume for {pv.Metadata?.Name} ...");

                    var pvObject = GetPersistentVolume<KubernetesAzureFilePersistentVolume>(cluster, pv);

                    if (pv.Spec?.AzureFile != null)
                    {
                        pvObject.VolumeSource = "Azure File";
                        pvObject.ShareName = pv.Spec?.AzureFile?.ShareName;
                        pvObject.ReadOnly = pv.Spec?.AzureFile?.ReadOnly;
                    }

                    theAzureFilePvs.Add(pvObject);
                }

                _trace.Log(LogLevel.Info,
                    $"KubernetesAdapter - END Collecting Azure File PV information for host {_config.ServerAddress}...");

                _inventory.AzureFilePersistentVolumes = _inventory.AzureFilePersistentVolumes.Concat(theAzureFilePvs).ToList();
            }
            catch (Exception e)
            {
                _trace.Log(LogLevel.Error,
                    $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: Azure File for host {_config.ServerAddress}...Exception: {e}");
            }
        }

        private void GetKubernetesPortworxVolumePersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items,
            string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any()) return;

            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting Portworx Volume PV data for host {_config.ServerAddress}...");
            
            var thePortworxPvs = new List<KubernetesPortworxPersistentVolume>();
            try
            {
                foreach (var pv in items)
                {
                    if (_inventory.PortworxVolumePersistentVolumes.Any(x =>
                        x.Uid.Equals(pv.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug,
                            $"KubernetesAdapter - detected this item {pv.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug,
                        $"KubernetesAdapter - Starting to build KubernetesPortworxPersistentVolume for {pv.Metadata?.Name} ...");

                    var pvObject = GetPersistentVolume<KubernetesPortworxPersistentVolume>(cluster, pv);
                    
                    if (pv.Spec?.PortworxVolume != null)
                    {
                        pvObject.VolumeSource = "Portworx Volume";
                        pvObject.FsType = pv.Spec?.PortworxVolume?.FsType;
                        pvObject.VolumeID = pv.Spec?.PortworxVolume?.VolumeId;
                        pvObject.ReadOnly = pv.Spec?.PortworxVolume?.ReadOnly;
                    }

                    thePortworxPvs.Add(pvObject);
                }

                _trace.Log(LogLevel.Info,
                    $"KubernetesAdapter - END Collecting Portworx Volume PV information for host {_config.ServerAddress}...");

                _inventory.PortworxVolumePersistentVolumes = _inventory.PortworxVolumePersistentVolumes.Concat(thePortworxPvs).ToList();
            }
            catch (Exception e)
            {
                _trace.Log(LogLevel.Error,
                    $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: Portworx Volume for host {_config.ServerAddress}...Exception: {e}");
            }
        }

        private void GetKubernetesQuobyteVolumePersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items,
            string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any()) return;

            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting Quobyte Volume PV data for host {_config.ServerAddress}...");

            var theQuobytePvs = new List<KubernetesQuobytePersistentVolume>();
            try
            {
                foreach (var pv in items)
                {
                    if (_inventory.QuobyteVolumePersistentVolumes.Any(x =>
                        x.Uid.Equals(pv.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug,
                            $"KubernetesAdapter - detected this item {pv.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug,
                        $"KubernetesAdapter - Starting to build KubernetesQuobytePersistentVolume for {pv.Metadata?.Name} ...");

                    var pvObject = GetPersistentVolume<KubernetesQuobytePersistentVolume>(cluster, pv);

                    if (pv.Spec?.Quobyte != null)
                    {
                        pvObject.VolumeSource = "Quobyte Volume";
                        pvObject.Group = pv.Spec?.Quobyte?.Group;
                        pvObject.VolumeID = pv.Spec?.Quobyte?.VolumeId;
                        pvObject.Tenant = pv.Spec?.Quobyte?.Tenant;
                        pvObject.Volume = pv.Spec?.Quobyte?.Volume;
                        pvObject.ReadOnly = pv.Spec?.Quobyte?.ReadOnly;
                    }

                    theQuobytePvs.Add(pvObject);
                }

                _trace.Log(LogLevel.Info,
                    $"KubernetesAdapter - END Collecting Quobyte Volume PV information for host {_config.ServerAddress}...");

                _inventory.QuobyteVolumePersistentVolumes = _inventory.QuobyteVolumePersistentVolumes.Concat(theQuobytePvs).ToList();
            }
            catch (Exception e)
            {
                _trace.Log(LogLevel.Error,
                    $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: Quobyte Volume for host {_config.ServerAddress}...Exception: {e}");
            }
        }
        
        private void GetKubernetesRbdVolumePersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items,
            string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any()) return;

            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting RBD Volume PV data for host {_config.ServerAddress}...");

            var theRbdPvs = new List<KubernetesRbdPersistentVolume>();
            try
            {
                foreach (var pv in items)
                {
                    if (_inventory.RbdVolumePersistentVolumes.Any(x =>
                        x.Uid.Equals(pv.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug,
                            $"KubernetesAdapter - detected this item {pv.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug,
                        $"KubernetesAdapter - Starting to build KubernetesRBDPersistentVolume for {pv.Metadata?.Name} ...");
                    
                    var pvObject = GetPersistentVolume<KubernetesRbdPersistentVolume>(cluster, pv);

                    if (pv.Spec?.Rbd != null)
                    {
                        pvObject.VolumeSource = "RBD Volume";
                        pvObject.FsType = pv.Spec?.Rbd?.FsType;
                        pvObject.Image = pv.Spec?.Rbd?.Image;
                        pvObject.Pool = pv.Spec?.Rbd?.Pool;
                        pvObject.ReadOnly = pv.Spec?.Rbd?.ReadOnly;
                    }

                    theRbdPvs.Add(pvObject);
                }

                _trace.Log(LogLevel.Info,
                    $"KubernetesAdapter - END Collecting RBD Volume PV information for host {_config.ServerAddress}...");

                _inventory.RbdVolumePersistentVolumes = _inventory.RbdVolumePersistentVolumes.Concat(theRbdPvs).ToList();
            }
            catch (Exception e)
            {
                _trace.Log(LogLevel.Error,
                    $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: RBD Volume for host {_config.ServerAddress}...Exception: {e}");
            }
        }
        
        private void GetKubernetesScaleIOVolumePersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items,
            string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any()) return;

            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting ScaleIO Volume PV data for host {_config.ServerAddress}...");

            var theScaleIoPvs = new List<KubernetesScaleIOPersistentVolume>();
            try
            {
                foreach (var pv in items)
                {
                    if (_inventory.ScaleIOVolumePersistentVolumes.Any(x =>
                        x.Uid.Equals(pv.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug,
                            $"KubernetesAdapter - detected this item {pv.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug,
                        $"KubernetesAdapter - Starting to build KubernetesScaleIOPersistentVolume for {pv.Metadata?.Name} ...");
                    
                    var pvObject = GetPersistentVolume<KubernetesScaleIOPersistentVolume>(cluster, pv);

                    if (pv.Spec?.ScaleIo != null)
                    {
                        pvObject.VolumeSource = "ScaleIO Volume";
                        pvObject.FsType = pv.Spec?.ScaleIo?.FsType;
                        pvObject.Gateway = pv.Spec?.ScaleIo.Gateway;
                        pvObject.ProtectionDomain = pv.Spec?.ScaleIo.ProtectionDomain;
                        pvObject.StorageMode = pv.Spec?.ScaleIo.StorageMode;
                        pvObject.StoragePool = pv.Spec?.ScaleIo.StoragePool;
                        pvObject.System = pv.Spec?.ScaleIo.System;
                        pvObject.VolumeName = pv.Spec?.ScaleIo?.VolumeName;
                        pvObject.ReadOnly = pv.Spec?.ScaleIo?.ReadOnly;
                    }

                    theScaleIoPvs.Add(pvObject);
                }

                _trace.Log(LogLevel.Info,
                    $"KubernetesAdapter - END Collecting ScaleIO Volume PV information for host {_config.ServerAddress}...");

                _inventory.ScaleIOVolumePersistentVolumes = _inventory.ScaleIOVolumePersistentVolumes.Concat(theScaleIoPvs).ToList();
            }
            catch (Exception e)
            {
                _trace.Log(LogLevel.Error,
                    $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: ScaleIO Volume for host {_config.ServerAddress}...Exception: {e}");
            }
        }
        
        private void GetKubernetesStorageOsVolumePersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items,
            string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any()) return;

            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting StorageOs Volume PV data for host {_config.ServerAddress}...");

            var theStorageOsPvs = new List<KubernetesStorageOsPersistentVolume>();
            try
            {
                foreach (var pv in items)
                {
                    if (_inventory.StorageOsVolumePersistentVolumes.Any(x =>
                        x.Uid.Equals(pv.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug,
                            $"KubernetesAdapter - detected this item {pv.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug,
                        $"KubernetesAdapter - Starting to build KubernetesStorageOsPersistentVolume for {pv.Metadata?.Name} ...");
                    
                    var pvObject = GetPersistentVolume<KubernetesStorageOsPersistentVolume>(cluster, pv);

                    if (pv.Spec?.StorageOs != null)
                    {
                        pvObject.VolumeSource = "StorageOS Volume";
                        pvObject.FsType = pv.Spec?.StorageOs?.FsType;
                        pvObject.VolumeName = pv.Spec?.StorageOs?.VolumeName;
                        pvObject.VolumeNamespace = pv.Spec?.StorageOs?.VolumeNamespace;
                        pvObject.ReadOnly = pv.Spec?.StorageOs?.ReadOnly;
                    }

                    theStorageOsPvs.Add(pvObject);
                }

                _trace.Log(LogLevel.Info,
                    $"KubernetesAdapter - END Collecting StorageOs Volume PV information for host {_config.ServerAddress}...");

                _inventory.StorageOsVolumePersistentVolumes = _inventory.StorageOsVolumePersistentVolumes.Concat(theStorageOsPvs).ToList();
            }
            catch (Exception e)
            {
                _trace.Log(LogLevel.Error,
                    $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: StorageOs Volume for host {_config.ServerAddress}...Exception: {e}");
            }
        }

        #endregion
    }
}
