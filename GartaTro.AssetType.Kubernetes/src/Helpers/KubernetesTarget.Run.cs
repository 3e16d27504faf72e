/*
 * Collects an inventory of one Kubernetes cluster by trying each configured user in turn. The
 * first user whose node query succeeds is recorded as the working user, and a pass that finishes
 * every collection step ends the loop. Outcomes are written to the shared _inventory object and
 * also pushed to the caller through the OnClusterUpdate delegate, which is kept in _callback. Each
 * collection step takes its own sub-reporter from a StepProgressHandler, while the early exits
 * report completion directly. Failures are sorted by exception type and message text into one of
 * three outcomes: try the next user, stop with a status, or rethrow.
 */
using AutoMapper;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Kubernetes.Exceptions;
using GartaTro.AssetType.Kubernetes.Models;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Kubernetes.Helpers
{
    public partial class KubernetesTarget
    {
        /// <summary>
        /// Expects _config and _inventory to be set before the call. Returns normally on every
        /// handled failure, leaving the outcome in _inventory. It throws only on cancellation, on a
        /// non-requested cancellation surfaced as a TimeoutException, or on an unexpected error
        /// wrapped in a KubernetesConnectorException.
        /// </summary>
        public async Task Run(IProgress<IProgressDetails> progressReport, Action<KubernetesCallbackAction> OnClusterUpdate, CancellationToken cancellationToken)
        {
            // Flips to true only after a user's node query returns. It is read after the loop to
            // decide whether to report InvalidCredentials.
            var validUser = false;
            // Stored so the rest of the class can raise cluster updates with the same delegate.
            // Below it is invoked under this name only for the UnreachableObjects case.
            _callback = OnClusterUpdate;
            // A null or empty user list means nothing can be tried. The config's own ErrorMessage
            // is copied into the inventory, and no cluster update callback is raised on this path.
            if (_config.Users == null || !_config.Users.Any())
            {
                _inventory.Cluster = _config.ServerAddress;
                _inventory.Message = _config.ErrorMessage;
                _inventory.Status = ClusterStatus.GenericError.GetEnumDescription();
                // Marks the run as finished for the progress consumer even though no collection
                // step ran. Each other early exit below does the same.
                progressReport?.Report((ProgressDetails)100);
                return;
            }
            // Users are tried in config order, so with users A and B, B is contacted only if A
            // fails with an invalid-credentials error.
            foreach (var user in _config.Users)
            {
                _trace.Log(LogLevel.Info, $"KubernetesTarget - START Collecting information for host {_config.ServerAddress} with user {user.Name} ...");
                // Built fresh for each user from the shared server settings, with only the auth
                // info differing between attempts.
                var c = new KubernetesConnectorConfig
                {
                    BaseUrl = _config.ServerAddress,
                    CaCertificate = _config.CaCertificate,
                    NamedAuthInfo = user,
                    IgnoreServerCertificateErrors = _config.IgnoreServerCertificateErrors
                };
                // A construction failure other than cancellation ends the whole run here. Later
                // users are not tried.
                try
                {
                    // Each user gets its own connection; only a connector handed to the constructor is kept.
                    _connector = _connector == null || _connector is KubernetesConnector ? new KubernetesConnector(_trace, c) : _connector;
                }
                catch (OperationCanceledException e)
                {
                    // Only a cancellation requested through the caller's token propagates as-is.
                    // Any other OperationCanceledException, such as a request timing out, is
                    // rethrown as a TimeoutException with the original as the inner exception.
                    if (cancellationToken.IsCancellationRequested)
                        throw;
                    throw new TimeoutException(
                        $"Timeout occurred while collecting data from the Kubernetes appliance.", e);
                }
                catch (Exception e)
                {
                    // The inventory message carries the exception text, and the status uses the
                    // enum description of GenericError.
                    OnClusterUpdate(new KubernetesCallbackAction
                    {
                        Cluster = _config.ServerAddress,
                        Status = ClusterStatus.GenericError
                    });
                    _inventory.Cluster = _config.ServerAddress;
                    _inventory.Message = e.Message;
                    _inventory.Status = ClusterStatus.GenericError.GetEnumDescription();
                    progressReport?.Report((ProgressDetails)100);
                    return;
                }

                // Created per user attempt, so a retry with the next user starts its step sequence
                // from the beginning. Each NextStepProgress call below hands out the next step's
                // reporter in call order.
                var progress = new StepProgressHandler(progressReport, 31, _trace);
                try
                {
                    // The node query doubles as the credential check. If it throws an
                    // invalid-credentials error, validUser stays false and the loop moves to the
                    // next user. Only after it returns is the Collecting update raised and the
                    // user recorded.
                    await GetKubernetesNodesAsync(_config.ServerAddress,
                        progress.NextStepProgress("GetKubernetesNodes"), cancellationToken, false);
                    OnClusterUpdate(new KubernetesCallbackAction
                    {
                        Cluster = _config.ServerAddress,
                        Status = ClusterStatus.Collecting
                    });
                    _inventory.Cluster = _config.ServerAddress;
                    _inventory.Username = user.Name;
                    // "Success" is provisional. It is compared against "Warning" after all steps,
                    // so a change made by a later step decides which final update is raised.
                    _inventory.Status = "Success";
                    _trace.Info($"Collecting from {_config.ServerAddress} - Username: {user.Name}");
                    validUser = true;
                    // The returned pod, container and volume data is kept in a local because the
                    // persistent volume claim step below takes it as an argument.
                    var podsAndContainers = await GetKubernetesPodsContainersAndVolumesAsync(_config.ServerAddress,
                        progress.NextStepProgress("GetKubernetesPodsContainersAndVolumes"), cancellationToken);
                    // Placed after both the node and the pod queries, so both collections are
                    // already filled when it runs.
                    SetNodesNonTerminatedPods();
                    await GetKubernetesStatefulSetsAsync(_config.ServerAddress,
                        progress.NextStepProgress("GetKubernetesStatefulSets"), cancellationToken);
                    await GetKubernetesReplicaSetsAsync(_config.ServerAddress,
                        progress.NextStepProgress("GetKubernetesReplicaSets"), cancellationToken);
                    await GetKubernetesVolumeSnapshotsAsync(_config.ServerAddress,
                        progress.NextStepProgress("GetKubernetesVolumeSnapshots"), cancellationToken);
                    await GetKubernetesVolumeSnapshotsContentAsync(_config.ServerAddress,
                        progress.NextStepProgress("GetKubernetesVolumeSnapshotsContent"), cancellationToken);
                    await GetKubernetesStorageClassesAsync(_config.ServerAddress,
                        progress.NextStepProgress("GetKubernetesStorageClasses"), cancellationToken);
                    await GetKubernetesNodeVolumeAttachmentsAsync(_config.ServerAddress,
                        progress.NextStepProgress("GetKubernetesNodeVolumeAttachment"), cancellationToken);
                    await GetKubernetesPersistentVolumeClaimsAsync(_config.ServerAddress,
                        podsAndContainers, progress.NextStepProgress("GetKubernetesPersistentVolumeClaims"), cancellationToken);
                    await GetKubernetesCsiDriversAsync(_config.ServerAddress,
                        progress.NextStepProgress("GetKubernetesCsiDrivers"), cancellationToken);
                    //Get Persistent Volumes
                    var kubernetesPersistentVolumesRoot = 
                        await KubernetesPersistentVolumesAsync(
                            progress.NextStepProgress("GetKubernetesPersistentVolumeClaims"), cancellationToken);
                    // The persistent volume list is fetched once and then split by volume source.
                    // A null root or a null Items list skips every per-source handler. Each filter
                    // is independent, so a volume with two sources set would appear in two lists,
                    // and a volume with none of these sources reaches no handler. These handlers
                    // are called without await, each with its own progress step.
                    if (kubernetesPersistentVolumesRoot?.Items != null)
                    {
                        //CSI Persistent Volumes
                        GetKubernetesCsiPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.Csi != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesCsiPersistentVolume"), cancellationToken);
                        //VSphere PV
                        GetKubernetesVSpherePersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.VSphereVolume != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesVSphereVolumePersistentVolume"), cancellationToken);
                        //AWS EBS
                        GetKubernetesAwsEbsPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.AwsElasticBlockStore != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesAwsEbsPersistentVolume"), cancellationToken);
                        //Storage OS
                        GetKubernetesStorageOsVolumePersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.StorageOs != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesStorageOSVolumePersistentVolume"), cancellationToken);
                        //Scale IO
                        GetKubernetesScaleIOVolumePersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.ScaleIo != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesScaleIOPersistentVolume"), cancellationToken);
                        //Rbd
                        GetKubernetesRbdVolumePersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.Rbd != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesRbdPersistentVolume"), cancellationToken);
                        //Quobyte
                        GetKubernetesQuobyteVolumePersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.Quobyte != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesQuobytePersistentVolume"), cancellationToken);
                        //PortworxVolume
                        GetKubernetesPortworxVolumePersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.PortworxVolume != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesPortworxPersistentVolume"), cancellationToken);
                        //PhotonPersistentDisk
                        GetKubernetesPhotonPdPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.PhotonPersistentDisk != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesPhotonPersistentVolume"), cancellationToken);
                        //Nfs
                        GetKubernetesNfsPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.Nfs != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesNfsPersistentVolume"), cancellationToken);
                        //AzureDiskVolumeSource
                        GetKubernetesAzureDiskPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.AzureDisk != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesAzureDiskPersistentVolume"), cancellationToken);
                        //AzureFile
                        GetKubernetesAzureFilePersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.AzureFile != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesAzureFilePersistentVolume"), cancellationToken);
                        //Local
                        GetKubernetesLocalPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.Local != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesLocalPersistentVolume"), cancellationToken);
                        //GcePersistentDisk
                        GetKubernetesGceDiskPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.GcePersistentDisk != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesGceDiskPersistentVolume"), cancellationToken);
                        //GetKubernetesCephFsPersistentVolumes
                        GetKubernetesCephFsPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.CephFs != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesCephFsPersistentVolume"), cancellationToken);
                        //Cinder
                        GetKubernetesCinderPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.Cinder != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesCinderPersistentVolume"), cancellationToken);
                        //Fibre Channel
                        GetKubernetesFibreChannelPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.FibreChannel != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesFibreChannelPersistentVolume"), cancellationToken);
                        //Flex
                        GetKubernetesFlexVolumePersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.FlexVolume != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesFlexVolumePersistentVolume"), cancellationToken);
                        //Flocker
                        GetKubernetesFlockerPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.Flocker != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesFlockerPersistentVolume"), cancellationToken);
                        //GlusterFS
                        GetKubernetesGlusterFsPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.GlusterFs != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesGlusterFsPersistentVolume"), cancellationToken);
                        //ISCSI
                        GetKubernetesIscsiDiskPersistentVolumes(
                            kubernetesPersistentVolumesRoot.Items.Where(x => x.Spec?.Iscsi != null).ToList(),
                            _config.ServerAddress,
                            progress.NextStepProgress(
                                "GetKubernetesIscsiDiskPersistentVolume"), cancellationToken);
                    }

                    // Status was set to "Success" above, so only a change to "Warning" during the
                    // collection steps selects the UnreachableObjects branch. Otherwise the
                    // cluster is reported as Success.
                    if (_inventory.Status != "Warning")
                    {
                        OnClusterUpdate(new KubernetesCallbackAction
                        {
                            Cluster = _config.ServerAddress,
                            Status = ClusterStatus.Success
                        });
                    }
                    else
                    {
                        // _callback holds the same delegate as OnClusterUpdate, so both branches
                        // reach the same caller.
                        _callback(new KubernetesCallbackAction
                        {
                            Cluster = _config.ServerAddress,
                            Status = ClusterStatus.UnreachableObjects
                        });
                    }

                    // Logged only after a complete pass, so a user that failed partway never gets
                    // an END entry.
                    _trace.Log(LogLevel.Info, $"KubernetesTarget - END Collecting information for host {_config.ServerAddress} with user {user.Name} ...");
                    // Leaves the user loop after the first complete pass. Later users are never
                    // contacted, and validUser is already true, so the final block is skipped.
                    break;
                }
                catch (OperationCanceledException e)
                {
                    // Same rule as during connector creation: a caller-requested cancellation
                    // propagates, and any other cancellation becomes a TimeoutException.
                    if (cancellationToken.IsCancellationRequested)
                        throw;
                    throw new TimeoutException(
                        $"Timeout occurred while collecting data from the Kubernetes appliance.", e);
                }
                catch (KubernetesConnectorException e)
                {
                    // Cases are chosen by substring match on the message text, checked in this
                    // order. An invalid-credentials error is only logged, and the loop continues
                    // with the next user. If it arises after the node step, validUser stays true
                    // from that earlier success.
                    if (e.Message.Contains("Invalid Username or Password"))
                    {
                        _trace.Error("Kubernetes Cluster - Invalid Username or Password", e);
                    }
                    else if (e.Message.Contains("Cluster Unreachable"))
                    {
                        // An unreachable cluster stops the run at once. The remaining users are
                        // not tried.
                        _trace.Error("Kubernetes Cluster is Unreachable", e);
                        OnClusterUpdate(new KubernetesCallbackAction
                        {
                            Cluster = _config.ServerAddress,
                            Status = ClusterStatus.Unreachable
                        });
                        // The inventory message is the Unreachable enum description, and the
                        // status is the literal "Error". The no-users path uses an enum
                        // description for its status instead.
                        _inventory.Cluster = _config.ServerAddress;
                        _inventory.Message = ClusterStatus.Unreachable.GetEnumDescription();
                        _inventory.Status = "Error";
                        progressReport?.Report((ProgressDetails)100);
                        return;
                    }
                    else
                    {
                        // Any other connector error also stops the run. The exception text becomes
                        // the inventory message.
                        _trace.Error("Error collecting from Kubernetes Cluster", e);
                        OnClusterUpdate(new KubernetesCallbackAction
                        {
                            Cluster = _config.ServerAddress,
                            Status = ClusterStatus.GenericError
                        });
                        _inventory.Cluster = _config.ServerAddress;
                        _inventory.Message = e.Message;
                        _inventory.Status = "Error";
                        progressReport?.Report((ProgressDetails)100);
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions of any other type are not recorded in _inventory, and no cluster
                    // update is raised. They are wrapped and thrown to the caller, which ends the
                    // loop.
                    _trace.Error("Error collecting from Kubernetes Cluster", e);
                    throw new KubernetesConnectorException("Error collecting from Kubernetes Cluster.", e);
                }
            }

            // Reached only when the loop ran out of users without a break or a return. With
            // validUser false, no user got past the node query; for example, two users that both
            // failed with invalid credentials.
            if (!validUser)
            {
                OnClusterUpdate(new KubernetesCallbackAction
                {
                    Cluster = _config.ServerAddress,
                    Status = ClusterStatus.InvalidCredentials
                });
                // Fills the inventory the same way as the other error exits, with a fixed message
                // naming the credential problem.
                _inventory.Cluster = _config.ServerAddress;
                _inventory.Message = "There were no users with valid credentials";
                _inventory.Status = "Error";
                // Progress completion is reported here because no collection pass finished for any
                // user.
                progressReport?.Report((ProgressDetails)100);
                // Logged after the inventory and callback are set, as a single summary error for
                // the whole run.
                _trace.Error("Kubernetes Cluster had no users with valid credentials");
            }
        }
    }
}
