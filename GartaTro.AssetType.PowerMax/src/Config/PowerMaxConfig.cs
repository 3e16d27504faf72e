/*
 * Settings the adaptor needs before initialization, and the choices a caller passes to the
 * performance gather.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.PowerMax.Config {
    public class PowerMaxConfig {
        public string SymApiDbBinPath { get; set; }
        public string SupportLink { get; set; } = "https://support.example/kbdoc/231207";
    }

    public class PowerMaxGatherOptions {
        public IEnumerable<string> SelectedSids { get; set; }
        public IEnumerable<string> PerformanceFiles { get; set; }
        public string SelectedImplFile { get; set; }
        /// <summary>
        /// The window length the performance query subtracts from the latest file end.
        /// </summary>
        public TimeSpan PerformanceDuration { get; set; } = TimeSpan.FromDays(7);
    }
}
