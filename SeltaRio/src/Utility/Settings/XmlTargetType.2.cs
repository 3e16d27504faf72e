namespace SeltaRio.Utility.Settings
{
    /// <summary>
    /// The string show be the same as the defined node name in the XML
    /// to prevent mapping errors
    /// </summary>
    public enum XmlTargetType
    {
        /// <summary>
        /// The member names are matched as text, so renaming one breaks the mapping of existing
        /// files.
        /// </summary>
        None,
        Local,
        Linux,
        Vcenter,
        Windows,
        Ssh
    }
}
