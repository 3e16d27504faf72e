/*
 * Plain data shapes: entries holding a Sid, a model and a support flag, plus two response
 * payloads. One carries a percentage, a result and a begin/end range as strings, the other a
 * support flag, a three-part version number and a list of Sid entries.
 */
namespace SeltaRio.Models.ViewModels.Collectors.Storage.VMAX
{
    public class SymIdDataModel
    {
        public string Sid { get; set; }
        public string Model { get; set; }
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
        /// The percentage is held as text, so any arithmetic on it needs parsing first.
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
        public System.Collections.Generic.List<SymIdDataModel> Sids { get; set; }
    }
}
