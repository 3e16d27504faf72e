/*
 * What a run does with its output. None is 0 and is the default passed to
 * IAppRunner.ResetCollectorProcess.
 */
namespace SeltaRio.Utility.Enums
{
    public enum CollectorRunOutputOptions
    {
        None,
        UploadNow,
        CreatePackage,
        UploadKit,
        Backup,
        InventoryMode
    }
}
