/*
 * Command that is always enabled and, when executed, asks its NavigationService to put a freshly
 * created view model in place; the command parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace RawBaker
{
    public class NavigateCommand<TViewModel> : ICommand where TViewModel : BaseViewModel
    {
        private readonly NavigationService<TViewModel> _navigationService;
        public event EventHandler CanExecuteChanged = (s, e) => { };

        public NavigateCommand(NavigationService<TViewModel> navigationService)
        {
            _navigationService = navigationService;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _navigationService.Navigate();
        }
    }
}
