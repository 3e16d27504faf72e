/*
 * Who sends telemetry; the desktop program's AppRunner makes it.
 */
namespace GartaTro.Collector.Telemetry.Contracts
{
    public class TelemetryContext
    {
        public TelemetryContext(string application, string productType, string environment, string userName, string collectorId)
        {
            Application = application;
            ProductType = productType;
            Environment = environment;
            UserName = userName;
            CollectorId = collectorId;
        }

        public string Application { get; }
        public string ProductType { get; }
        public string Environment { get; }
        public string UserName { get; }
        public string CollectorId { get; }

        public override string ToString() => $"{Application} {ProductType} {Environment} {CollectorId}";
    }
}
