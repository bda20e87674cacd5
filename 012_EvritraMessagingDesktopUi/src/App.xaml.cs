/*
 * Runs once at startup. It prepares localisation, registers the UI thread (and there the window
 * opener that the message manager calls for each message), hooks two unhandled-exception loggers
 * and applies the high-contrast theme. The theme step runs last, after the dictionary URI it uses
 * has been set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Messaging.Desktop.Ui.View.Windows;
using Evritra.Messaging.Desktop.Ui.Utilities;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Messaging.Desktop.Ui
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // The culture is set first, so resource lookups made in the later steps use the
            // current culture.
            PrepareLocalizationResources();
            UiInvoker.RegisterUiThread();
            MessageManager.GetInstance().WindowOpener = OpenWindow;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            // Registers the theme dictionary location before the apply call on the next line.
            HighContrastThemeAgent.SetHighContrastDictionary(new Uri(@"pack://application:,,,/Evritra.Messaging.Desktop.Ui;component/View/Themes/HighContrastThemeDictionary.xaml", UriKind.Absolute));
            HighContrastThemeAgent.GetInstance().ApplyHighContrastThemeIfNecessary(false);
        }

        /// <summary>
        /// Opens the window for a message on the UI thread: the two-page or the one-page offer window for
        /// an SLRecs message, else the message window. A window closed without a result ends its message
        /// as closed.
        /// </summary>
        private static bool OpenWindow(DesktopMessage message)
        {
            try
            {
                return UiInvoker.Invoke(() =>
                {
                    Window window;
                    if (message is SLRecsMessage)
                        window = Constants.TwoPageFriendlyName.Equals(message.FriendlyName, StringComparison.OrdinalIgnoreCase) ? new SLRecsTwoPageWindow() : (Window)new SLRecsWindow1();
                    else
                        window = new MessageDisplayWindow();
                    window.Closed += (s, e) => MessageManager.GetInstance().SetResult(message.Id, new DesktopResult { DesktopDisplayResult = DesktopDisplayResult.Closed });
                    window.Show();
                    return true;
                });
            }
            catch (Exception e)
            {
                Logger.Log(e, "Unable to open the window for message " + message.Id);
                return false;
            }
        }

        /// <summary>
        /// Only logs. e.Handled stays false, so the dispatcher's default handling of the exception
        /// still follows.
        /// </summary>
        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Log(Logger.LogSeverity.Error, "Unhandled dispatcher exception caught at app level");
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Log(Logger.LogSeverity.Error, "Unhandled domain exception caught at app level");
        }

        /// <summary>
        /// If setting the culture fails, the error is logged and startup carries on.
        /// </summary>
        private static void PrepareLocalizationResources()
        {
            try
            {
                global::Evritra.Messaging.Desktop.Ui.Resources.Evritra_Messaging_Desktop_Ui_Resources.Culture = CultureInfo.CurrentCulture;
            }
            catch (Exception e)
            {
                Logger.Log(e, "Unable to set current culture");
            }
        }
    }
}
