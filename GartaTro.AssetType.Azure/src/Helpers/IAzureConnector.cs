/*
 * Abstraction over credential validation so the concrete connector can be substituted.
 */
namespace GartaTro.AssetType.Azure.Helpers
{
    public interface IAzureConnector
    {
        bool ValidateCredentials();
    }
}
