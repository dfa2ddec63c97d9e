using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RawBaker
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A dropped catalog goes to DropLrcat; otherwise the dropped files that pass the extension
        /// test of HomeViewModel.SelectFiles go to DropRaw.
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            if (!(DataContext is HomeViewModel home) || !(e.Data.GetData(DataFormats.FileDrop) is string[] dropped))
                return;
            var lrcat = dropped.Where(s => Path.GetExtension(s).ToLower() == ".lrcat").Take(1).ToList();
            if (lrcat.Count == 1)
            {
                home.DropLrcat(lrcat);
                return;
            }
            var raws = dropped.Where(s => RawBakerHelper.extentions.Any(Path.GetExtension(s).ToLower().Contains)).ToList();
            if (raws.Count > 0)
                home.DropRaw(raws);
        }
    }
}
