namespace GartaTro.Collector.Cohesity.Utilities.Status
{
    /// <summary>
    /// Defines the result of a reading
    /// </summary>
    public enum StatusType
    {
        /// <summary>
        /// The result hasn't been determined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// The reading has been skipped
        /// </summary>
        Skipped,

        /// <summary>
        /// The resource has been disabled in the config file
        /// </summary>
        Disabled,
        
        /// <summary>
        /// The reading succeeded
        /// </summary>
        Success,
        
        /// <summary>
        /// The reading succeeded with issues
        /// </summary>
        Warning,

        /// <summary>
        /// The reading failed
        /// </summary>
        Error
    }
}
