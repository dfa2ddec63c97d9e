/*
 * Like NavigationService, but passes an argument to the factory: each Navigate call builds a new
 * view model from the given parameter and stores it as current in the NavigationStore, which
 * raises its change event.
 */
using System;

namespace RawBaker
{
    public class ParameterNavigationService<TParameter, TViewModel> where TViewModel : BaseViewModel
    {
        private readonly NavigationStore _navigationStore;
        private readonly Func<TParameter, TViewModel> _createViewModel;

        public ParameterNavigationService(NavigationStore navigationStore, Func<TParameter, TViewModel> createViewModel)
        {
            _navigationStore = navigationStore;
            _createViewModel = createViewModel;
        }

        public void Navigate(TParameter parameter)
        {
            _navigationStore.CurrentViewModel = _createViewModel(parameter);
        }
    }
}
