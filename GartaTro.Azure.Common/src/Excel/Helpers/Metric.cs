/*
 * Byte units, each valued at its size in bytes, in steps of 1024.
 */
namespace GartaTro.Azure.Common.Excel.Helpers
{
    public enum Metric : long
    {
        B = 1,
        KiB = 1024L,
        MiB = 1048576L,
        GiB = 1073741824L
    }
}
