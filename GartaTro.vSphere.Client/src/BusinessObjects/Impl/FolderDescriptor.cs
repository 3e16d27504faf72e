/*
 * Describes the Folder entity type and the three properties to request for it. Each read returns a
 * new array.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class FolderDescriptor : IManagedEntityDescriptor
    {
        public string Name => "Folder";

        public string[] ChildPropertyNames => new[]
        {
            "childEntity",
            "childType",
            "namespace",
        };
    }
}
