/*
 * Options for one gather run: the clusters to include, a duration in seconds, and a callback that
 * takes a KubernetesCallbackAction.
 */
using GartaTro.AssetType.Kubernetes.Models;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Kubernetes.Config
{
    public class KubernetesGatherOptions
    {
        public List<string> Clusters { get; set; }

        public uint DurationInSeconds { get; set; }

        public Action<KubernetesCallbackAction> OnClusterUpdate { get; set; }
    }
}
