/*
 * Chooses the output format of IFileSystemFacade.Save; Json, value zero, is its default.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
    public enum SerializationFormat
    {
        Json = 0,
        Xml = 1
    }
}
