using System.Globalization;
using System.Windows;
using Lang = RawBaker.Properties.Langs.Lang;

namespace RawBaker
{
    /// <summary>
    /// Start of the program: the saved language, the daily allowance, then the home screen.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The language toggle restarts the program, so the language is only set here.
            Lang.Culture = new CultureInfo(RawBaker.Properties.Settings.Default.languageCode);
            RawBakerHelper.CkeckLimitation();

            NavigationStore navigationStore = new NavigationStore();
            navigationStore.CurrentViewModel = new HomeViewModel(navigationStore);

            MainWindow = new MainWindow()
            {
                DataContext = new MainViewModel(navigationStore)
            };
            MainWindow.Show();
        }
    }
}
