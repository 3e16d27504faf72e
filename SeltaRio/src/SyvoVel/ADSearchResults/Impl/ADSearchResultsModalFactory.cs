/*
 * Builds a fresh results dialog and view model on every call. All of them share the single
 * discovery model given at construction, so each dialog's choices change that shared model.
 */
using SeltaRio.SyvoVel.ServerDiscovery;

namespace SeltaRio.SyvoVel.ADSearchResults.Impl
{
    public class ADSearchResultsModalFactory : IADSearchResultsModalFactory
    {
        private readonly IServerDiscoveryModel _serverDiscoveryModel;

        public ADSearchResultsModalFactory(IServerDiscoveryModel serverDiscoveryModel)
        {
            _serverDiscoveryModel = serverDiscoveryModel;
        }

        public IADSearchResultsModal Get()
        {
            var modal = new ADSearchResultsModal(
                new ADSearchResultsViewModel(_serverDiscoveryModel));
            
            return modal;
        }
    }
}
