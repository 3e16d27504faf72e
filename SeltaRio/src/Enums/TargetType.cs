namespace SeltaRio.Enums
{
    /// <summary>
    /// This defines the shapes in the Associations Diagram in a server card
    /// </summary>
    public enum TargetType
    {
        /// <summary>
        /// The shape types shown in the associations diagram.
        /// </summary>
        HYPERVISOR,
        VIRTUAL,
        PHYSICAL
    }
}
