/*
 * Gathers the EFS file systems found into one response for AwsResourceGroup.Efs.
 */
using GartaTro.Cloud.Aws.Collector.Collectors;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Efs
{
    public class EfsResponse : CollectorResponseBase
    {
        /// <summary>
        /// The total is simply the number of file systems, so 4 file systems report 4.
        /// </summary>
        public override int TotalItems => FileSystems.Count;

        public List<FileSystem> FileSystems
        {
            get;
        } = new List<FileSystem>();

        public EfsResponse(ResourceGroupStatus status)
            : base(AwsResourceGroup.Efs, status)
        {
        }
    }
}
