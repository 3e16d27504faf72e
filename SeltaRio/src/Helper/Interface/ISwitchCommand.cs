/*
 * Command that also performs its action with no argument.
 */
namespace SeltaRio.Helper.Interface
{
    public interface ISwitchCommand : ICommand
    {
        void DoCommand();
    }
}
