/*
 * Command that also performs its action with a string argument.
 */
namespace SeltaRio.Helper.Interface
{
    public interface IPrefixCommand : ICommand
    {
        void DoCommand(string arg);
    }
}
