/*
 * Describes the PerformanceManager object. Only its perfCounter property is requested.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class PerformanceManagerDescriptor : IManagedEntityDescriptor
    {
        public string Name => "PerformanceManager";

        public string[] ChildPropertyNames => new[]
        {
            "perfCounter",
        };
    }
}
