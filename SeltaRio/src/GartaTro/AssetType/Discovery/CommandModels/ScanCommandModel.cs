/*
 * Bundles what a scan needs in one object: the input, the DNS value, a progress reporter, a
 * cancellation source, an OU list with a flag saying whether it is required, and callbacks for
 * scan button text and scan phase.
 */
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Services.Modals.RapidDiscovery;
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Threading;

namespace GartaTro.AssetType.Discovery.CommandModels
{
    public class ScanCommandModel
    {
        public ScanCommandModel()
        {
            // This matches the bool default, but setting it here makes clear that a new model
            // starts as not executed.
            DidScanExecute = false;
        }
        public string Input { get; set; }
        public string Dns { get; set; }
        public IProgress<IProgressDetails> Progress { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; set; }
        public ObservableCollection<OuDisplayModel> OuList { get; set; }
        public bool OuListRequired { get; set; }
        public bool DidScanExecute { get; set; }
        public Action<string> UpdateScanButtonText { get; set; }
        public Action<ScanPhase> UpdateScanPhase { get; set; }
    }
}
