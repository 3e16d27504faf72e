/*
 * Holds the settings for a number counter control, with bounds, default, step and a current value
 * held as a string in a NotifyObject; the constructor sets the defaults used when a caller
 * configures nothing.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.CustomControls
{
    public class NumberCounterViewModel
    {
        public NumberCounterViewModel()
        {
            CurrentNum = new NotifyObject<string>();
            // Bounds default to the full int range, so the counter is unbounded until a caller
            // narrows them.
            MinimumNum = int.MinValue;
            MaximumNum = int.MaxValue;
            DefaultNum = 0;
            Step = 1;
            StepModifier = StepModifier.AddSub;
            // Defaults to true; callers must set this false for an editable counter.
            ReadOnly = true;
        }

        public int MinimumNum { get; set; }
        public int MaximumNum { get; set; }
        public int DefaultNum { get; set; }
        public int Step { get; set; }
        public StepModifier StepModifier { get; set; }
        public bool ReadOnly { get; set; }
        public NotifyObject<string> CurrentNum { get; set; }
    }
}
