/*
 * Holds the current view model and raises CurrentViewModelChanged on every assignment, even when
 * the same instance is assigned again; the event carries no arguments, so listeners read
 * CurrentViewModel themselves.
 */
using System;

namespace RawBaker
{
    public class NavigationStore
    {
        public event Action CurrentViewModelChanged;

        private BaseViewModel _currentViewModel;
        public BaseViewModel CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                _currentViewModel = value;
                OnCurrentViewModelChanged();
            }
        }

        private void OnCurrentViewModelChanged()
        {
            CurrentViewModelChanged?.Invoke();
        }
    }
}
