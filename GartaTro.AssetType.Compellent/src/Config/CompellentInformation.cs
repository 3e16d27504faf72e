/*
 * Gathers what is known about one endpoint into one result: identity strings, the connection
 * details, and the array and cluster lists, which are typed as IEnumerable and so may be lazy
 * sequences.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.Compellent.Config
{
    public class CompellentInformation
    {
        public string Host { get; set; }
        public string User { get; set; }
        public string Model { get; set; }
        public string Version { get; set; }
        public CompellentConnectionInformation ConnectionInformation { get; set; }
        public IEnumerable<CompellentArray> Arrays { get; set; }
        public IEnumerable<CompellentFluidFSCluster> FluidFSClusters { get; set; }
    }
}
