using System;

namespace RawBaker
{
    public class NavigationStore
    {
        public event Action CurrentViewModelChanged;

        private BaseViewModel _currnetViewModel;
        public BaseViewModel CurrentViewModel
        {
            get => _currnetViewModel;
            set
            {
                _currnetViewModel = value;
                OnCurrentViewModelChanged();
            }
        }

        private void OnCurrentViewModelChanged()
        {
            CurrentViewModelChanged?.Invoke();
        }
    }
}
