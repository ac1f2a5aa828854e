/*
 * Reports unhandled exceptions to the user through message boxes. Exceptions raised on the UI
 * dispatcher are either shown as a warning and swallowed, or shown as fatal before shutdown,
 * depending on DoHandle. Exceptions from other threads reach the AppDomain handler that
 * Application_Startup attaches.
 */
namespace KioskConfigurationUtility
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// While false, which is the default, any dispatcher exception ends the application.
        /// </summary>
        public bool DoHandle { get; set; }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (DoHandle)
            {
                MessageBox.Show(e.Exception.Message, "UI Exception Caught", MessageBoxButton.OK, MessageBoxImage.Hand);
                e.Handled = true;
            }
            else
            {
                MessageBox.Show("FATAL ERROR" + Environment.NewLine + Environment.NewLine + e.Exception.Message + Environment.NewLine + Environment.NewLine + "Application Must Exit!", "Critical Exception!");
                // Handled stays false, so the exception keeps propagating past the dispatcher
                // while the shutdown is requested.
                e.Handled = false;
                Application.Current.Shutdown();
            }
        }

        void Application_Startup(object sender, StartupEventArgs e)
        {
            // Add the event handler for handling non-UI thread exceptions to the event. 
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only reports the error, because this event cannot keep the process alive after an
            // unhandled exception.
            MessageBox.Show((e.ExceptionObject as Exception).Message, "App Exception Caught", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
