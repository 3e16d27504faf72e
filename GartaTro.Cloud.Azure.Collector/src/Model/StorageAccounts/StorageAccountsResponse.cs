using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.Storage.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.StorageAccounts
{
    /// <summary>
    /// Storage accounts of the subscription.
    /// </summary>
    public class StorageAccountsResponse : ResourceListResponse<StorageAccountInner>
    {
        public StorageAccountsResponse() : base(AzureResourceGroup.StorageAccounts)
        {
        }
    }
}
