/*
 * Modal message window that shows a title and text, centers itself over the application's main
 * window and closes when OK is clicked.
 */
using System.Windows;

namespace RawBaker
{
    /// <summary>
    /// Interaction logic for MessageBoxWindow.xaml
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public MessageBoxWindow(string title, string msg)
        {
            InitializeComponent();
            errorTitle.Text = title;
            errorMsg.Text = msg;
        }

        /// <summary>
        /// Runs on Loaded because ActualWidth and ActualHeight are measured only after layout; for
        /// example, an owner at Left 100 with Width 800 and this window 400 wide gives Left 300.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Window owner = App.Current.MainWindow;
            this.Left = owner.Left + (owner.Width - this.ActualWidth) / 2;
            this.Top = owner.Top + (owner.Height - this.ActualHeight) / 2;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
