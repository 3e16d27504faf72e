/*
 * Factory for progress-bar modals; newStyle defaults to false.
 */
namespace SeltaRio.Controls.Modals.ProgressBar
{
    public interface IProgressBarModalFactory
    {
        IProgressBarModal Get(bool newStyle = false);

    }
}
