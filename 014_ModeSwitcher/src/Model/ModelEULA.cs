/*
 * Handles EULA window events; only the OK button does anything, by running the callback the caller
 * supplies.
 */
using System;

namespace ModeSwitcher.Model
{
    class ModelEULA
    {
        public void ProcessOnClose()
        {
        }

        public void ProcessOKButtonClicked(Action action)
        {
            action.Invoke();
        }

        public void ProcessCloseButtonClicked()
        {
            
        }

    }
}
