/*
 * Holds a user name and password as a NetworkCredential, built once in the constructor and
 * read-only afterwards; HttpHandler sends it for Basic authentication.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace GartaTro.Collector.Common.Http
{
    [ExcludeFromCodeCoverage]
    public class BasicAuth
    {
        public readonly NetworkCredential NetworkCredential;

        public BasicAuth(string user, string password)
        {
            NetworkCredential = new NetworkCredential(
                userName: user, password: password);
        }
    }
}
