/*
 * An empty view model with only a parameterless constructor; it derives from ObservableObject but
 * adds no state, properties or behavior of its own.
 */
using Diagnostics = System.Diagnostics;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Ui.Utilities.Mvvm;
using Evritra.Messaging.Desktop.Agent.Services;
using System.Windows;
using Evritra.Messaging.Desktop.Ui.ViewModel.Messaging;
using Evritra.Messaging.Desktop.Ui.Utilities;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Messaging.Desktop.Ui.Services;

namespace Evritra.Messaging.Desktop.Ui.ViewModel.Messaging
{
    using GenericMessagingPlugin.Shared.Telemetry;

    public class MessageViewModel : ObservableObject
    {
        public MessageViewModel()
        {
            
        }
    }
}
