using System;
using System.IO;
using System.Windows;
using log4net;
using log4net.Config;
using NemoClient.Common;
using VellaLix.Service;
using VellaLix.Service.Types;

namespace NemoClient
{
    /// <summary>
    /// The application object. No StartupUri: AppUIState opens every window. The resource
    /// dictionaries are merged by App.xaml before OnStartup runs, since AppUIState's field
    /// initialisers call FindResource.
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(App).Name);

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));

            AppUIState uiState = AppUIState.getIntance();
            uiState.InitAppDispather();
            NemoServiceFactory.createNemoService(uiState, AppPathUtils.GetAppDataPath(), false, WinDeviceType.PC_CLIENT);
            uiState.init();
            uiState.OpenLoginWindow();

            // Started from a link (scheme URL): nobody is signed in yet, so the link is handled as
            // an anonymous call from the login window.
            if (e.Args.Length > 0 && e.Args[0].Contains("://"))
            {
                log.Info("started with a link");
                uiState.SchemeCall(e.Args[0], true, true);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            AppUIState.getIntance().NotifyIconDelete();
            base.OnExit(e);
        }
    }
}
