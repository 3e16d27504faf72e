namespace GartaTro.AssetType.AWS.Config
{
    /// <summary>
    /// User details for the AWS connection.
    /// </summary>
    public class AWSInformation
    {
        public string User { get; set; }
    }
}
