using System.Collections.Generic;

namespace GartaTro.Collector.Rubrik.Configurations
{
    /// <summary>
    /// Describes one API call made for a resource: the endpoint to hit, its query values, and an
    /// optional filter on allowed values.
    /// </summary>
    public class CollectorParameters
    {
        /// <summary>
        /// Rubrik REST API Endpoint 
        /// </summary>
        public string Endpoint { get; set; }

        /// <summary>
        /// This paramater will hold value key and value that will be used on the query string 
        /// during a HTTPS GET call.
        /// </summary>
        public Dictionary<string, string> QueryParams { get; set; }

        /// <summary>
        /// Pairs an enum name with the values allowed for it; both parts are null unless set.
        /// </summary>
        public (string EnumName, List<string> EnumValues) EnumFilter { get; set; }
    }
}
