/*
 * Declares an internal class whose only member is an empty constructor; it holds no state and does
 * no work.
 */
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Repositories.Messages;
using GenericMessagingPlugin.Services.Repositories.MessageStatus;
using Evritra.Modern.ImController.ImClient;
using Evritra.Modern.Utilities.Services.Wrappers.Device;

namespace GenericMessagingPlugin.Services.Repositories.Messages
{
    class OnlineMessageRepository
    {
        public OnlineMessageRepository()
        {
        }
    }
}
