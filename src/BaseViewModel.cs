using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RawBaker
{
    /// <summary>
    /// Base of every view model: raises PropertyChanged for the named property, or for the caller
    /// when no name is given.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
