using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SeltaRio.Models.Commands
{
    /// <summary>
    /// An ICommand whose work is a task: Execute starts it and does not wait. Enabled while
    /// canExecute (when given) holds; done runs after the work ends.
    /// </summary>
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _doWork;
        private readonly Func<bool> _canExecute;
        private readonly Action _done;

        public AsyncCommand(Func<Task> doWork, Func<bool> canExecute = null, Action done = null)
        {
            _doWork = doWork ?? throw new ArgumentNullException(nameof(doWork));
            _canExecute = canExecute;
            _done = done;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public async void Execute(object parameter)
        {
            try
            {
                await _doWork();
            }
            finally
            {
                _done?.Invoke();
            }
        }
    }
}
