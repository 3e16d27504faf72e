/*
 * Unit sizes in bytes: binary units step by 1024, decimal ones by 1000.
 */
namespace GartaTro.Aws.Common.Helpers
{
    public enum Metric : long
    {
        B = 1,

        KiB = 1024,
        Kb = 1000,

        MiB = 1048576,
        Mb = 1000000,

        GiB = 1024 * 1048576,
        Gb = 1000000000
    }

}
