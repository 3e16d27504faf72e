namespace GartaTro.AssetType.Pure.Config
{
    public enum ProviderType
    {
        /// <summary>
        /// Legacy is pinned to zero, so V2 and Pure1 take one and two; reordering changes stored
        /// values.
        /// </summary>
        Legacy = 0,
        V2,
        Pure1
    }
}
