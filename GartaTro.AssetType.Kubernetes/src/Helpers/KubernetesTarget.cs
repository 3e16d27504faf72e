/*
 * Keeps the state for one Kubernetes target: its trace, configuration and connector, plus an
 * inventory that the constructor creates and the public Inventory property returns.
 */
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.DataModel;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Kubernetes.Models;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.ExcelGeneration.Helpers;
using System;
using System.Linq.Expressions;

namespace GartaTro.AssetType.Kubernetes.Helpers
{
    public partial class KubernetesTarget
    {
        private ITrace _trace { get; }
        private KubernetesTargetConfig _config { get; }
        private IKubernetesConnector _connector { get; set; }
        private KubernetesInventory _inventory { get; set; }
        private Action<KubernetesCallbackAction> _callback { get; set; }

        public KubernetesInventory Inventory
        {
            get
            {
                // Hands back the stored inventory directly.
                return _inventory;
            }
        }

        public KubernetesTarget(ITrace trace, KubernetesTargetConfig config, IKubernetesConnector connector)
        {
            _trace = trace;
            _config = config;
            // Each target gets its own inventory labelled "Kubernetes", so Inventory is never null
            // right after construction.
            _inventory = new KubernetesInventory("Kubernetes");
            _connector = connector;
        }
    }
}
