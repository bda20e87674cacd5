namespace ModeSwitcher
{
    #region Namespaces
    using ModeSwitcher.Model;
    using ModeSwitcher.Utilities;
    using ModeSwitcher.ViewModel;
    using System.Windows;
    using System.Threading;
    using System.Security.Principal;

    using Logger = Evritra.ModeSwitcher.Utilities.Services.Logging.Logger;
    #endregion

    #region App class
    /// <summary>
    /// Interaction logic for application.
    /// </summary>
    public partial class App : Application
    {
        private static Mutex _mutex;
        private AutoUpdate _autoUpdateModule = new AutoUpdate();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Logger.Setup(new Logger.Configuration
            {
                LogIdentifier = "ModeSwitcher",
                FileSizeRollOverKb = 10240,
                IsEnabled = true
            });
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.APPLICATION_START, 0);
            
            if (e.Args.Length != 0)
            {
                _autoUpdateModule.ProcessAutoUpdate(e.Args[0]);
                return; //NOTE: if application is only for autoupdate, then no need to run normal flow
            }

            WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
            string mutexName = "DalviBex" + windowsIdentity.User?.Value;

            bool createNew;
            _mutex = new Mutex(true, mutexName, out createNew); //If createNew is true, it means a unique mutex has been created
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.APPLICATION_NORMAL_LAUNCHED, 0);

            if (!createNew) //If it is not created, it means new instance was called
            {
                LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.APPLICATION_EXISTS, 0);
                Current.Shutdown();  //In such case, shut the current instance
            }
            else
            {              
                // only if this is a single instance, do the rest of app setup
                MainWindow window = new MainWindow();
                window.Show();

               
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _autoUpdateModule.EndAutoUpdate();
            LogCodess.LOG_INFORMATION(LogCodess.INFORMATION_CODE.APPLICATION_END, 0);
            base.OnExit(e);
        }

 
    }
    #endregion
}
