using System.Windows.Controls;

namespace RawBaker
{
    /// <summary>
    /// Interaction logic for RawView.xaml
    /// </summary>
    public partial class RawView : UserControl
    {
        public RawView()
        {
            InitializeComponent();
        }
    }
}
