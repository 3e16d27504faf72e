/*
 * Plain property bag for a login reply, holding ids, a token, a tag and an Expiration DateTime; it
 * has no logic.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class LoginResponse
    {
        public string Id { get; set; }
        public string OrganizationId { get; set; }
        public string UserId { get; set; }
        public string Token { get; set; }
        public DateTime Expiration { get; set; }
        public string Tag { get; set; }
    }
}
