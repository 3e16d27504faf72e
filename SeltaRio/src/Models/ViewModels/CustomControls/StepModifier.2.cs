/*
 * Two ways a step can modify a value: AddSub or MultDiv.
 */
namespace SeltaRio.Models.ViewModels.CustomControls
{
    public enum StepModifier
    {
        AddSub,
        MultDiv
    }
}
