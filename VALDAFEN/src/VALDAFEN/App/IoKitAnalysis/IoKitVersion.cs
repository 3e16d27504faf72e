namespace VALDAFEN.App.IoKitAnalysis
{
    /// <summary>
    /// Enumerates the possible Io Kit plog versions.
    /// </summary>
    public enum IokitVersion
    {
        /// <summary>
        /// A plog version 1 file.
        /// </summary>
        Iokit1,

        /// <summary>
        /// A plog version 2 file.
        /// </summary>
        Iokit2,

        /// <summary>
        /// SyvoVel plog data (integer version attribute).
        /// </summary>
        SyvoVel,
    }
}
