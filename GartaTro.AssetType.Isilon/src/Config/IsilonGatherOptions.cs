namespace GartaTro.AssetType.Isilon.Config
{
	/// <summary>
	/// A gather for a single data collection
	/// </summary>
	public class IsilonGatherOptions
    {
        /// <summary>
        /// The duration for the performance metrics
        /// </summary>
        public uint DurationInSeconds { get; set; }
    }
}
