using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class LoginResponse
    {
        /// <summary>
        /// Unique identifier for the user login session.
        /// </summary>
        public string Id { get; set; }
        
        /// <summary>
        /// Identifier for the organization the user belongs to.
        /// </summary>
        public string OrganizationId { get; set; }

        /// <summary>
        /// Identifier for the user.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Session token.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Date and time when the session expires.
        /// </summary>
        public string Expiration { get; set; }

        /// <summary>
        /// Tag assigned to user session information.
        /// </summary>
        public string Tag { get; set; }
    }
}
