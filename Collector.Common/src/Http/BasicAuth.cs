/*
 * Wraps a user name and password in a NetworkCredential, which HttpHandler registers for the Basic
 * scheme on each request URI.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace Collector.Common.Http
{
    [ExcludeFromCodeCoverage]
    public class BasicAuth
    {
        public readonly NetworkCredential NetworkCredential;

        public BasicAuth(string user, string password)
        {
            NetworkCredential = new NetworkCredential(user, password);
        }
    }
}
