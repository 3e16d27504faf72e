using System;

namespace GartaTro.AssetType.PowerStore.Config
{
    /// <summary>
    /// The clock the adaptor reads (a seam for tests).
    /// </summary>
    public interface IDateTimeProvider
    {
        DateTime GetDateTimeUtcNow();
    }

    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime GetDateTimeUtcNow() => DateTime.UtcNow;
    }
}
