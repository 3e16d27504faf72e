/*
 * Names the ComputeResource type and the nine properties requested for it; the cluster descriptor
 * reuses these names too.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class ComputeResourceDescriptor : IManagedEntityDescriptor
    {
        public string Name => "ComputeResource";
        /// <summary>
        /// A new array is created on every read, so a caller that changes it affects no other
        /// caller.
        /// </summary>
        public string[] ChildPropertyNames =>
            new[]
            {
                "configManagerEnabled",
                "configurationEx",
                "datastore",
                "environmentBrowser",
                "host",
                "lifecycleManaged",
                "network",
                "resourcePool",
                "summary"
            };
    }
}
