/*
 * Modal that can put a placeholder into its password field when the password is cached.
 */
namespace SeltaRio.Controllers.Modals.Base
{
    public interface ICredentialModal
    {
        void SetCachedPasswordDummy();
    }
}
