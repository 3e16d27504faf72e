/*
 * Whether a stepping control changes its value by adding and subtracting or by multiplying and
 * dividing.
 */
namespace SeltaRio.Models.ViewModels.CustomControls
{
    public enum StepModifier
    {
        AddSub,
        MultDiv
    }
}
