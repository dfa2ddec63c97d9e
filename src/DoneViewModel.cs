/*
 * View model that adds no state or behavior to BaseViewModel.
 */
namespace RawBaker
{
    public class DoneViewModel : BaseViewModel
    {
        public DoneViewModel()
        {

        }
    }
}
