namespace SeltaRio.Utility.Enums
{
    /// <summary>
    ///  Purpose of the enum is to identify the options for
    ///  running the collector.
    /// </summary>
    public enum CollectorRunOutputOptions
    {
        /// <summary>
        /// Chosen output for a run. None means nothing has been chosen yet.
        /// </summary>
        None,
        UploadNow,
        CreatePackage,
        UploadKit, // Pilot Only
        Backup,
        InventoryMode, // Pilot Only - Creates a inventory of servers into ExcelSheet
    }
}
