using System;
using System.Windows.Threading;

namespace Evritra.Messaging.Desktop.Ui.Utilities
{
    /// <summary>Runs work on the UI thread that the app registered at its start.</summary>
    public static class UiInvoker
    {
        private static Dispatcher _uiDispatcher;

        public static void RegisterUiThread()
        {
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        public static T Invoke<T>(Func<T> work)
        {
            if (_uiDispatcher == null)
                throw new InvalidOperationException("No UI thread is registered");
            return _uiDispatcher.CheckAccess() ? work() : _uiDispatcher.Invoke(work);
        }
    }
}
