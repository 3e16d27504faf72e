/*
 * Holds the fields of a login reply: an id, organization and user ids, a token with its expiration
 * time, and a tag, as plain settable properties with no logic.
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
