/*
 * Checks whether a URL answers, returning false rather than throwing.
 */
using System.Threading.Tasks;

namespace GartaTro.GenAI.Helpers
{
    public interface IHttpHelper
    {
        Task<bool> IsUrlAccessibleAsync(string url);
    }
}
