/*
 * Options for a gather run, holding a single instance id string.
 */
namespace GartaTro.AssetType.Compellent.Config
{
    public class CompellentGatherOptions
    {
        public string ScInstanceId { get; set; }
    }
}
