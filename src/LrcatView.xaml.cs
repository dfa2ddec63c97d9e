using System.Windows.Controls;

namespace RawBaker
{
    /// <summary>
    /// Interaction logic for LrcatView.xaml
    /// </summary>
    public partial class LrcatView : UserControl
    {
        public LrcatView()
        {
            InitializeComponent();
        }
    }
}
