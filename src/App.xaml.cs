using System.Windows;
using TorroVel.Views;

namespace TorroVel
{
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // The view loads the saved settings itself.
            new Window { Title = "TorroVel", Width = 640, Height = 720, Content = new TrustedShopsView() }.Show();
        }
    }
}
