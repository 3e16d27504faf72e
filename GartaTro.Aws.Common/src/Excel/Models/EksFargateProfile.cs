/*
 * Defines one row of the EKS Fargate Profiles sheet. Each of its five string properties is tagged
 * as a column, with the title given in its attribute.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EKS Fargate Profiles", false, true)]
    public class EksFargateProfile
    {
        [Column("Fargate Profile Name")]
        public string FargateProfileName { get; set; }

        [Column("Fargate Profile ARN")]
        public string FargateProfileArn { get; set; }

        [Column("Cluster Name")]
        public string ClusterName { get; set; }

        [Column("Status")]
        public string Status { get; set; }

        [Column("Pod Execution Role ARN")]
        public string PodExecutionRoleArn { get; set; }
    }
}
