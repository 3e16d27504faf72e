/*
 * Command that runs with a string argument and reports success as a bool.
 */
namespace SeltaRio.Helper.Interface
{
    public interface ICommand
    {
        bool RunCommand(string arg);
    }
}
