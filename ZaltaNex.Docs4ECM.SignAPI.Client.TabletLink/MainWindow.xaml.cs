namespace ZaltaNex.Docs4ECM.SignAPI.Client.TabletLink
{
    using System.Globalization;
    using System.Windows;

    using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices.Interfaces;
    using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ViewModel;
    using ZaltaNex.Docs4ECM.SignAPI.Client.TabletLink.UC;

    /// <summary>
    /// Main window: shows the pairing page and owns the tray icon.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly ITabletLinkService _tabletLinkService;
        private readonly MainWindowUC _mainWindowUC = new MainWindowUC();

        public MainWindow(ITabletLinkService tabletLinkService)
        {
            _tabletLinkService = tabletLinkService;
            DataContext = new TrayAppViewModel
            {
                UserControl = _mainWindowUC,
                Icon = "pack://application:,,,/Resources/TabletLink.ico"
            };
            InitializeComponent();
            // App never shows the window at start, so the icon is created without waiting for it to load.
            _mainWindowUC.notifyIcon.ForceCreate();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _mainWindowUC.webBrowser.NavigateToString(await _tabletLinkService.GetBarcodeHtml(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
        }
    }
}
