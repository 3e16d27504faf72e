/*
 * Progress states with explicit values 0 to 7, reported through IAppRunner.CollectionDone.
 * Explicit numbers keep stored values fixed.
 */
namespace SeltaRio.Utility.Enums {
    public enum ProgressStatus {
        None                     = 0,
        Running                  = 1,
        Pause                    = 2,
        Reconnecting             = 3,
        Error                    = 4,
        PreparingUpload          = 5,
        Complete                 = 6,
        Cancel                   = 7,
        // Names the callers also use for the same states: before a run, and a cancelled run.
        NotStarted               = None,
        Cancelled                = Cancel,
    }
}
