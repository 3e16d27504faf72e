namespace GartaTro.SyvoVel.DomainObjects
{
    /// <summary>
    /// Written for this build (declared nowhere; PerformanceReportContext implements it): the
    /// handle of one performance report run that the report controller gives out and takes back.
    /// </summary>
    public interface IPerformanceReportContext
    {
    }
}
