/*
 * Starts the application and handles crashes. At startup it sets the thread culture, hooks the
 * unhandled-exception handler, opens a text log under the temp folder, reads system configuration,
 * registers view models, and builds and shows the main window. An unhandled exception is logged
 * and shown to the user, and then the process exits.
 */
using com.galnoria.iqtools.Core;

using System.IO;

namespace IQTool
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Threading;
    using System.Windows;

    using IQToolControl.Windows;
    
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Invariant culture keeps number and date formatting the same on every machine for
            // this thread.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            string appName = Assembly.GetExecutingAssembly().GetName().Name;
            com.galnoria.iqtools.Init.Logger.ActiveLogger.InitializeLogger(com.galnoria.iqtools.Init.Logger.LoggerType.Text, Path.Combine(Path.GetTempPath(), appName), appName);
            
            Initializator.ReadSystemConfig();

            base.OnStartup(e);
            // This creates MainWindow, so it has to run before the Show call below.
            this.CompositionRootExecute();
            AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;

            this.MainWindow.Show();
        }
        
        private void ShowUnhandledException(Exception e)
        {
            IQExceptionWindow f = new IQExceptionWindow(e);
            f.ShowDialog();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = args.ExceptionObject as Exception;  
            com.galnoria.iqtools.Init.Logger.ActiveLogger.Critical(com.galnoria.iqtools.Init.Logger.ModuleName.App, "Unhandled exception", ex);
            // Invoke shows the message box on the UI thread and waits until it is dismissed, so
            // Exit runs only after the user closes it.
            this.Dispatcher.Invoke(() => MessageBox.Show(
                this.MainWindow,
                ex.Message,  
                "Unhandled exception",  
                MessageBoxButton.OK,
                MessageBoxImage.Error));
            System.Environment.Exit(0);
        }

        private void CompositionRootExecute()
        {
            ViewModelLocator.RegisterViewModels();
            Current.MainWindow = new MainWindow();
        }
    }
}
