/*
 * Settings read by Networker3Connector: Host and Port form the REST base address, Username and
 * Password form the Basic credential, and the certificate flag and timeout configure its HTTP
 * client.
 */
namespace GartaTro.AssetType.Networker3.Config
{
    public class Networker3Config
    {
        public string Host { get; set; }
        public string Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IgnoreServerCertificateErrors { get; set; }
        /// <summary>
        /// Becomes the HttpClient timeout, so the default of 600 gives ten minutes per request.
        /// </summary>
        public uint RequestTimeoutSeconds { get; set; } = 600;
        public uint DaysCount { get; set; } = 60;
        public int PageSize { get; set; } = 250;
        public int SlimRequestThreshold { get; set; } = 2000;
        public float SlimRequestStartDurationInHours { get; set; } = 1.0f;
    }
    public static class Networker3GatherType
    {
        public const string Config = "config";
    }
    public class Networker3Information
    {
        public string Host { get; set; }
        public string User { get; set; }

    }
    
}
