/*
 * Lists eight progress states, from None at zero through Complete and Cancel.
 */
namespace SeltaRio.Utility.Enums
{
    public enum ProgressStatus
    {
        None,
        Running,
        Pause,
        Reconnecting,
        Error,
        PreparingUpload,
        Complete,
        Cancel
    }
}
