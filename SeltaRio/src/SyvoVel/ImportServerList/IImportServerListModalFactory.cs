/*
 * Creates the modal for importing servers from a list file through Get.
 */
namespace SeltaRio.SyvoVel.ImportServerList
{
    public interface IImportServerListModalFactory
    {
        IImportServerListModal Get();
    }
}
