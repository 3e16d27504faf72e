/*
 * Describes the data passed through the VMAX3 SID extraction and telemetry processing steps.
 * Extraction yields whether the collector supports the SYMAPIDB.bin file, major, minor and level
 * version numbers, and the SIDs found, each with a model and a support flag. Telemetry processing
 * reports progress, a result and the available date range.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.ViewModels.Collectors.Storage.VMAX
{
    public class SymIdDataModel
    {
        public string Sid { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// This flag, when true, indicates that the VMAX3 card included with the
        /// SYMAPIDB.bin extractor returned a response that will be presented to the
        /// end-user.
        /// 
        /// VMAX systems that use V278.6.0.* will not support T20 Telemetry
        /// collection and will return an error stating such.
        /// When that particular SID is encountered, the UI will present the Sid
        /// but the Checkbox for that Sid won't be allowed.
        /// </summary>
        public bool IsSupportedForVmax3 { get; set; }
    }

    public class AvailableDateRange
    {
        public string Begin { get; set; }
        public string End { get; set; }
    }

    public class Vmax3ProcessTelementryResponseModel
    {
        /// <summary>
        /// Progress and both range ends are kept as strings, so any arithmetic or date handling
        /// needs parsing first.
        /// </summary>
        public string PercentComplete { get; set; }
        public string Result { get; set; }
        public AvailableDateRange AvailableDateRange { get; set; }
    }

    public class Vmax3ExtractSidResponseModel
    {
        public bool IsSymapidbBinSupportedByCollector { get; set; }
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public int LevelVersion { get; set; }
        public List<SymIdDataModel> Sids { get; set; }
    }
}
