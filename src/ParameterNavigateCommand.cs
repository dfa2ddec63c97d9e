/*
 * Always-enabled command that, when executed, builds an Account and hands it to a
 * ParameterNavigationService, which creates the next view model from that account and makes it
 * current.
 */
using System;
using System.Windows.Input;

namespace RawBaker
{
    public class ParameterNavigateCommand<TParameter, TViewModel> : ICommand where TViewModel : BaseViewModel
    {
        public event EventHandler CanExecuteChanged = (s, e) => { };
        private readonly ParameterNavigationService<Account, TViewModel> _parameterNavigationService;
        private readonly Func<Account, TViewModel> _createViewModel;

        public ParameterNavigateCommand(ParameterNavigationService<Account, TViewModel> parameterNavigationService, Func<Account, TViewModel> createViewModel)
        {
            _parameterNavigationService = parameterNavigationService;
            _createViewModel = createViewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The command parameter is ignored, and every execution passes an account with the same
        /// fixed email and user name.
        /// </summary>
        public void Execute(object parameter)
        {
            Account account = new Account()
            {
                Email = "jdoe@mail.example",
                Username = "jdoe"
            };

            _parameterNavigationService.Navigate(account);
        }
    }
}
