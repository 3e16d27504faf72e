/*
 * Credential modal contract with a single call, SetCachedPasswordDummy, that takes and returns
 * nothing.
 */
namespace SeltaRio.Controllers.Modals.Base
{
    public interface ICredentialModal
    {
        void SetCachedPasswordDummy();
    }
}
