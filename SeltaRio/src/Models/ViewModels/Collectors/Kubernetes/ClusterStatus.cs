namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    /// <summary>
    /// Bit flags; Valid and Invalid are masks, so test membership with HasFlag or a bitwise AND.
    /// For example, Unreachable | GenericError is 10, and 10 &amp; Invalid is not zero.
    /// </summary>
    public enum ClusterStatus : int
    {
        None = 0,
        Pinged = 1 << 0,
        Unreachable = 1 << 1,
        InvalidCredentials = 1 << 2,
        GenericError = 1 << 3,
        /// <summary>
        /// Valid is the same value as Pinged, so the two cannot be told apart.
        /// </summary>
        Valid = Pinged,
        Invalid = Unreachable | InvalidCredentials | GenericError,
        // The certificate scan's states (SslScanService): being checked, and checked.
        Connecting = 1 << 4,
        Verified = 1 << 5
    }
}
