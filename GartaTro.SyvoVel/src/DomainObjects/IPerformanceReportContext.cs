namespace GartaTro.SyvoVel.DomainObjects
{
    /// <summary>
    /// The handle of one performance report run that the report controller gives out and takes
    /// back; PerformanceReportContext implements it.
    /// </summary>
    public interface IPerformanceReportContext
    {
    }
}
