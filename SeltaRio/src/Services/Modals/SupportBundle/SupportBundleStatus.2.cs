/*
 * Outcome of building a support bundle and optionally emailing it.
 */
namespace SeltaRio.Services.Modals.SupportBundle
{
    public enum SupportBundleStatus
    {
        Unknown,
        SuccessNoEmail,
        SuccessWithEmail,
        FailBundleCreate,
        FailEmail
    }
}
