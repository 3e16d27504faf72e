/*
 * Copies each storage account's name, id, location, kind and SKU name into a row, keeping source
 * order and returning an empty list when there are no accounts.
 */
using System.Collections.Generic;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;
using StorageAccount = GartaTro.Azure.Common.Excel.Models.StorageAccount;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    public class StorageAccountDataSource : ISheetDataSource<StorageAccount>
    {
        public IList<StorageAccount> GetRows(AzureRoot azureRoot)
        {
            var accounts = new List<StorageAccount>();

            var storageAccounts = azureRoot.Resources?.StorageAccounts;

            // A missing account collection leaves the list empty.
            if (storageAccounts != null)
            {
                foreach (var storageAccount in storageAccounts)
                {
                    accounts.Add(new StorageAccount
                    {
                        Name = storageAccount.Name,
                        Id = storageAccount.Id,
                        Location = storageAccount.Location,
                        Kind = storageAccount.Kind,
                        Sku = storageAccount.Sku?.Name
                    });
                }
            }

            return accounts;
        }
    }
}
