/*
 * Shape of the /accessTokens JSON reply; only AccessToken is used, as the bearer token.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Models {
    [ExcludeFromCodeCoverage]
    public class LoginResponse {
        public string AccessToken { get; set; }
        public string TokenType { get; set; }
        public List<string> Privileges { get; set; }
    }
}
