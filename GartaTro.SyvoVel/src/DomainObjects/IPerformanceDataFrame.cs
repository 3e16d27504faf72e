/*
 * A sampled performance frame; only its Server target is exposed.
 */
namespace GartaTro.SyvoVel.DomainObjects
{
    public interface IPerformanceDataFrame
    {
        Server Target { get; }
    }
}
