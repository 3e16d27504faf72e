/*
 * Command contracts in which every command answers RunCommand with a bool. One sub-contract adds
 * DoCommand with no argument and the other adds it with a string argument. Despite the shared
 * name, this ICommand is unrelated to the WPF ICommand used by the view models.
 */
namespace SeltaRio.Helper.Interface
{
    public interface ICommand
    {
        bool RunCommand(string arg);
    }
    public interface ISwitchCommand : ICommand
    {
        /// <summary>
        /// Execute the command.
        /// </summary>
        void DoCommand();
    }

    public interface IPrefixCommand : ICommand
    {
        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="arg">Argument to pass to command.</param>
        void DoCommand(string arg);
    }
}
