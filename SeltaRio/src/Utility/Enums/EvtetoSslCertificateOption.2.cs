namespace SeltaRio.Utility.Enums
{
    /// <summary>
    ///  For EvteTo, the record being used for Setup. This is being implemented
    ///  so that future pathways will not have to use a new property.
    /// </summary>
    public enum EvtetoSslCertificateOption
    {
        /// <summary>
        /// NONE is the default, meaning no certificate choice has been made.
        /// </summary>
        NONE,
        WINDOWS_CERT_STORE,
        CHOOSE_FILES,
        CLEAR
    }
}
