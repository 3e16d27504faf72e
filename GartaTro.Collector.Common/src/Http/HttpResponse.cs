/*
 * Plain result of a verbose POST: response body, numeric status code and status description.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Common.Http
{
    [ExcludeFromCodeCoverage]
    public class HttpResponse
    {
        public string ContentString { get; set; }

        public int StatusCode { get; set; }

        public string Message { get; set; }
    }
}
