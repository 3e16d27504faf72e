namespace GartaTro.SyvoVel.DomainObjects
{
    /// <summary>
    /// Steps of publishing performance data, used as keys in per-step result maps.
    /// </summary>
    public enum Operation
    {
        EnqueueData,
        PublishDataToFile,
        PublishDataToServer,
        // The name the collector run screen reads the live upload result under.
        LiveUpload = PublishDataToServer
    }
}
