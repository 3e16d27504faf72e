/*
 * Wraps the route table subsection in a Section.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedNetworkLayer;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class DetailedNetworkLayer : Section
    {
        public NetRouteShowTables NetRouteShowTables { get; set; }
    }
}
