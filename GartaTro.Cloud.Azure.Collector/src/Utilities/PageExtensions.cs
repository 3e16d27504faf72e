using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Rest.Azure;

namespace GartaTro.Cloud.Azure.Collector.Utilities
{
    internal static class PageExtensions
    {
        /// <summary>
        /// Every item of a Resource Manager list: the first page, then each next page while a page
        /// names one.
        /// </summary>
        public static async Task<List<T>> AllPagesAsync<T>(this Task<IPage<T>> firstPage, Func<string, Task<IPage<T>>> nextPage)
        {
            var items = new List<T>();
            var page = await firstPage.ConfigureAwait(false);
            while (page != null)
            {
                items.AddRange(page);
                page = string.IsNullOrEmpty(page.NextPageLink) ? null : await nextPage(page.NextPageLink).ConfigureAwait(false);
            }
            return items;
        }
    }
}
