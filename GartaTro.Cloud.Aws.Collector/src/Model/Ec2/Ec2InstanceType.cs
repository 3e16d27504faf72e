/*
 * Describes an EC2 instance type by name, with its memory size and its default number of cores and
 * threads per core.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class Ec2InstanceType
    {
        public string Name { get; set; }

        public long MemoryInMb { get; set; }

        public int DefaultCpuCores { get; set; }

        public int DefaultThreadsPerCpuCore { get; set; }
    }
}
