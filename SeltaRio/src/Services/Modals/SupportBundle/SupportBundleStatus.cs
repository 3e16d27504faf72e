/*
 * Outcome of building a support bundle. After the explicit SuccessNoEmail = 1, the later members
 * take 2, 3 and 4.
 */
namespace SeltaRio.Services.Modals.SupportBundle
{
    public enum SupportBundleStatus
    {
        Unknown = 0,
        SuccessNoEmail = 1,
        SuccessWithEmail,
        FailBundleCreate,
        FailEmail
    }
}
