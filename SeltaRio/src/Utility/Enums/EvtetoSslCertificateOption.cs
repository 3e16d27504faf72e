/*
 * Certificate source choices for EvteTo connections. NONE is 0 and the default.
 */
namespace SeltaRio.Utility.Enums
{
    public enum EvtetoSslCertificateOption
    {
        NONE,
        WINDOWS_CERT_STORE,
        CHOOSE_FILES,
        CLEAR
    }
}
