/*
 * One array id (SymId) listed in a system DB file, with the family the collector flow takes for it.
 */
namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxSid
    {
        private readonly int _major;

        public PowerMaxSid(string sid, int major, int minor)
        {
            Sid = sid;
            _major = major;
            Status = true;
        }

        public string Sid { get; }
        public string ModelName { get; set; }
        public string ModelId { get; set; }
        public bool Status { get; set; }
        public string StatusMessage { get; set; }
        public bool IsSelected { get; set; }

        /// <summary>
        /// Taken from the DB file's major version: before 9 the legacy family, 9 the VMAX3 family,
        /// 10 and later neither (the newest flow).
        /// </summary>
        public PowerMaxProductType SupportedPowerMaxType =>
            _major < 9 ? PowerMaxProductType.VMax3000Type : _major == 9 ? PowerMaxProductType.VMax3Type : PowerMaxProductType.None;
    }
}
