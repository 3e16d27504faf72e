namespace GartaTro.Cloud.Azure.Collector.Utilities
{
    /// <summary>
    /// Outcome of collecting one kind of resource; the inventory shows it by name.
    /// </summary>
    public enum StatusType
    {
        Success,

        Error
    }
}
