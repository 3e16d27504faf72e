/*
 * Run phases with explicit values 0 to 4, so reordering the members cannot change stored numbers.
 */
namespace SeltaRio.Utility.Enums {
    public enum CollectionPhase {
        None            = 0,
        CollectingInfo  = 1,
        Running         = 2,
        Success         = 3,
        Error           = 4
    }
}
