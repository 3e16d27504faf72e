/*
 * One saved connection target with its type, address, credentials and options, serialized by
 * Json.NET with both passwords handled by SecureStringConverter.
 */
using System;
using System.Security;
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.DomainObjects.Settings
{
    public class Target
    {
        public string Type { get; set; }
        public string Address { get; set; }
        public string Username { get; set; }
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString Password { get; set; }
        public bool? GetVmPerformance { get; set; }
        /// <summary>
        /// How an SSH target gains elevated rights; null for the other protocols.
        /// </summary>
        public SshElevationMethod? ElevationMethod { get; set; }
        /// <summary>
        /// SuUsername and SuPassword are optional like ElevationMethod, and the settings
        /// controller's AddTarget forwards SuUsername without checking it.
        /// </summary>
        public string SuUsername { get; set; }
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString SuPassword { get; set; }
    }
}
