/*
 * Defines one row of the EKS Fargate Profile Selectors sheet. It repeats the five columns of the
 * Fargate profile sheet and adds the selector's namespace and labels, so each profile can occupy
 * several rows.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EKS Fargate Profile Selectors", false, true)]
    public class EksFargateProfileSelector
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

        [Column("Selector Name Space")]
        public string SelectorNameSpace { get; set; }

        /// <summary>
        /// The property is named Label but carries the column title "Selector Labels", and it holds
        /// all labels in one string.
        /// </summary>
        [Column("Selector Labels")]
        public string Label { get; set; }
    }
}
