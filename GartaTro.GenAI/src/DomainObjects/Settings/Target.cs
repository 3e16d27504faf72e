/*
 * One saved connection entry in the settings file. Type holds the lowercased protocol name, such
 * as "ssh".
 */
using System.Security;
using Newtonsoft.Json;
using GartaTro.Collector.Common.Helper;

namespace GartaTro.GenAI.DomainObjects.Settings
{
    public class Target
    {
        public string Type { get; set; }
        public string Address { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// The password fields pass through SecureStringConverter. AddTarget never sets them, so
        /// they stay null and are left out of the written JSON.
        /// </summary>
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString Password { get; set; }
        public SshElevationMethod? ElevationMethod { get; set; }

        public string SuUsername { get; set; }

        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString SuPassword { get; set; }
    }
}
