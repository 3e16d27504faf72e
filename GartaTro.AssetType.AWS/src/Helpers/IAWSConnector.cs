namespace GartaTro.AssetType.AWS.Helpers
{
    /// <summary>
    /// Returns true when the access keys are accepted; failures throw AWSConnectorException instead.
    /// </summary>
    public interface IAWSConnector
    {
        bool ValidateCredentials();
    }
}
