/*
 * A collection of hypervisor view models that raises change notifications.
 */
using System.Collections.ObjectModel;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class HypervisorListViewModel : ObservableCollection<HypervisorViewModel>
    {
    }
}
