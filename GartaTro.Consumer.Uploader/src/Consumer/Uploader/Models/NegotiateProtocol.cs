using System.Collections.Generic;

namespace GartaTro.Consumer.Uploader.Models
{
    /// <summary>
    /// Body of POST negotiateProtocol: the client name and the protocol versions it speaks.
    /// </summary>
    public class NegotiateProtocolRequest
    {
        public string Client { get; set; }
        public List<SupportedProtocol> SupportedProtocols { get; set; }
    }

    public class SupportedProtocol
    {
        public string version { get; set; }
    }

    /// <summary>
    /// Reply of negotiateProtocol: the server name and the protocol version it chose.
    /// </summary>
    public class NegotiateProtocolResponse
    {
        public string Server { get; set; }
        public string UseProtocol { get; set; }
    }
}
