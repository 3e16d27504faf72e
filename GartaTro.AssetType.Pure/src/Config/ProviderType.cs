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
        Pure1,
        // The names the connection screen uses for its version choices V1, V2 and V3.
        V1 = Legacy,
        V3 = Pure1
    }
}
