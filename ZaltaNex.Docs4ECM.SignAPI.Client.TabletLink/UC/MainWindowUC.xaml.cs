using System.Windows;
using System.Windows.Controls;


namespace ZaltaNex.Docs4ECM.SignAPI.Client.TabletLink.UC
{
    /// <summary>
    /// Interaction logic for MainWindowUC.xaml
    /// </summary>
    public partial class MainWindowUC : UserControl
    {
        public MainWindowUC()
        {
            InitializeComponent();
        }

        private void wbLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Width is set once on load; later resizes of the control do not update it.
            webBrowser.Width = userControl.ActualWidth+16;
        }

        private void notifyIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs routedEventArgs)
        {
            ((App)Application.Current).ShowMainWindow();
        }

        private void exitMenuItem_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            ((App)Application.Current).ExitApplication();
        }
    }
}
