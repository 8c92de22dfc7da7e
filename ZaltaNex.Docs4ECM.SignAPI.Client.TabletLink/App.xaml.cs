namespace ZaltaNex.Docs4ECM.SignAPI.Client.TabletLink
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Threading;

    using Microsoft.AspNetCore.Hosting;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;
    using log4net;
    using log4net.Config;
    using log4net.Repository;
    using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices.Interfaces;
    using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices;
    using System.Security.Principal;

    /// <summary>
    /// Main app class.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Static so the named mutex stays referenced, and held, while the process runs.
        /// </summary>
        private static Mutex _mutex = null;

        // Logger.
        internal static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Host
        private IHost _appHost;
        private IHost _webHost;
        private bool _isWebHostUp;
        private bool _isExit;

        /// <summary>
        /// App configurations.
        /// </summary>
        public IConfiguration Configuration { get; set; }
        private string _appUser = WindowsIdentity.GetCurrent().User.ToString();

        /// <summary>
        /// Initialize a new instance of class App.
        /// </summary>
        public App()
        {
            // log4net is set up first so a failure reading appsettings.json is logged. Both files
            // come from the executable's folder.
            ILoggerRepository repository = LogManager.GetRepository(Assembly.GetEntryAssembly());
            string contentRootPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            var fileInfo = new FileInfo(contentRootPath + "\\log4net.config");
            XmlConfigurator.Configure(repository, fileInfo);

            try
            {
                var builder = new ConfigurationBuilder()
                    .AddJsonFile($"{contentRootPath}\\appsettings.json")
                    .AddEnvironmentVariables();

                Configuration = builder.Build();
            }
            catch (Exception e)
            {
                Log.Info("appsettings.json - " + e.Message);
                // Rethrown from the constructor, so the app does not start without configuration.
                throw new ConfigurationErrorsException(e.Message ?? "");
            }

            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
        }

        /// <summary>
        /// Application start-up event handler.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Startup event arguments.</param>
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            // The key is the fixed name plus the account's domain SID, or the bare name when that
            // SID is null.
            string key = "TabletLinkTrayApp" + WindowsIdentity.GetCurrent().User.AccountDomainSid?.ToString();
            _mutex = new Mutex(true, key, out bool createdNew);

            Log.Info("User: " + _appUser + " -> Start App");

            // A second instance quits before building any host, so only the first one binds the
            // web interface.
            if (!createdNew)
            {
                Log.Info("User: " + _appUser + " -> There is already app instance started. Close this instance");
                Current.Shutdown();
                return;
            }

            try
            {
                _appHost = new HostBuilder()
                    .ConfigureServices((context, services) =>
                    {
                        services = ConfigureAppServices(services);
                        services.AddSingleton<MainWindow>();
                    })
                    .Build();
                Log.Info("User: " + _appUser + " -> App host async start");
                await _appHost.StartAsync();
                Log.Info("User: " + _appUser + " -> Initiate web host start");
                // Not awaited: startup continues before the web host is listening, and its start
                // failures are only logged.
                StartWebHost();
                Log.Info("User: " + _appUser + " -> Get Mainwindow");
                var mainWindow = _appHost.Services.GetService<MainWindow>();
                Log.Info("User: " + _appUser + " -> Got Mainwindow");
                mainWindow.Closing += MainWindow_Closing;
            }
            catch (Exception ex)
            {
                Log.Info("User: " + _appUser + " -> Exception: " + ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Application exit event handler
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Exit event arguments.</param>
        private async void Application_Exit(object sender, ExitEventArgs e)
        {
            Log.Info("User: " + _appUser + " -> Stop Host");
            // The web host is disposed without a graceful stop; the app host gets up to five
            // seconds.
            StopWebHost();
            if (!(_appHost is null)) using (_appHost) await _appHost.StopAsync(TimeSpan.FromSeconds(5));
            Log.Info("User: " + _appUser + " -> Exit app");
        }

        /// <summary>
        /// Configure application dependency injection.
        /// </summary>
        /// <param name="services">Inversion of Control services.</param>
        /// <returns>Configured application services for dependency injection.</returns>
        public IServiceCollection ConfigureAppServices(IServiceCollection services)
        {
            services.AddTransient<ITabletLinkService, TabletLinkService>();

            return services;
        }

        /// <summary>
        /// _isWebHostUp turns true only after StartAsync succeeds, so a failed start is retried on
        /// the next unlock or connect.
        /// </summary>
        private async void StartWebHost()
        {
            try
            {
                Log.Info("User: " + _appUser + " -> Bind web host");
                string contentRootPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                var log4netConfigPath = contentRootPath + "\\log4net.config";

                // Rebuilt each time because a disposed host cannot be started again.
                _webHost = Host.CreateDefaultBuilder()
                    .ConfigureWebHostDefaults(webBuilder =>
                    {
                        webBuilder.CaptureStartupErrors(true);
                        webBuilder.UseStartup<Startup>();
                    })
                    .ConfigureLogging((webHostBuilderContext, loggingBuilder) =>
                    {
                        loggingBuilder.AddLog4Net(log4netConfigPath);
                    })
                    .ConfigureAppConfiguration((config) =>
                    {
                        // Explicit path because the default content root is the current directory,
                        // which need not be the executable's folder.
                        config.AddJsonFile($"{contentRootPath}\\appsettings.json");
                    })
                    .Build();

                Log.Info("User: " + _appUser + " -> Start web host");
                await _webHost.StartAsync();
                Log.Info("User: " + _appUser + " -> Web host started");
                _isWebHostUp = _webHost != null;
            }
            catch (Exception ex)
            {
                Log.Error("User: " + _appUser + " -> Start Host exception: " + ex.Message);
            }
        }

        private void StopWebHost()
        {
            _webHost?.Dispose();
            // Cleared so later stops, including the one on exit, do nothing until the next start.
            _webHost = null;
            _isWebHostUp = false;
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            Log.Info("User: " + _appUser + $" -> Event fired {e.Reason}");

            // Starts only when the host is down; if it is already up, nothing happens. Reasons
            // other than the six checked here are ignored.
            if (e.Reason == SessionSwitchReason.SessionUnlock || e.Reason == SessionSwitchReason.RemoteConnect || e.Reason == SessionSwitchReason.ConsoleConnect)
            {
                if (!_isWebHostUp)
                {
                    Log.Info("User: " + _appUser + " -> Initiate web host start");
                    StartWebHost();
                    return;
                }
            }
            if (e.Reason == SessionSwitchReason.SessionLock || e.Reason == SessionSwitchReason.RemoteDisconnect || e.Reason == SessionSwitchReason.ConsoleDisconnect)
            {
                Log.Info("User: " + _appUser + " -> Stop Host");
                StopWebHost();
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!_isExit)
            {
                e.Cancel = true;
                MainWindow.Hide();
            }
        }

        public void ExitApplication()
        {
            // Set before Close, or MainWindow_Closing would cancel and just hide the window.
            _isExit = true;
            MainWindow.Close();
        }

        public void ShowMainWindow()
        {
            if (MainWindow.IsVisible)
            {
                // A minimized window is restored before activation; a hidden one is shown first.
                if (MainWindow.WindowState == WindowState.Minimized)
                {
                    MainWindow.WindowState = WindowState.Normal;
                }
                MainWindow.Activate();
            }
            else
            {
                MainWindow.Show();
                MainWindow.Activate();
            }
        }
    }
}
