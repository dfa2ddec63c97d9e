using System;
using System.Windows.Input;

namespace RawBaker
{
    /// <summary>
    /// Runs the given action; always executable, like NavigateCommand, and the command parameter
    /// is ignored.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        public event EventHandler CanExecuteChanged = (s, e) => { };

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
