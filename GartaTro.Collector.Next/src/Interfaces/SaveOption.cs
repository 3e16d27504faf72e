/*
 * Tells SaveAs what to do with an existing file. default(SaveOption) is None, while SaveAs's own
 * parameter defaults to Overwrite.
 */
namespace GartaTro.Collector.Next.Interfaces
{
    public enum SaveOption
    {
        None = 0,
        Overwrite = 1,
        Append = 2
    }
}
