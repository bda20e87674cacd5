/*
 * Declares an internal class whose only member is an empty constructor; it holds no state and does
 * no work.
 */
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Repositories.Messages;
using Evritra.Modern.ImController.ImClient;

namespace GenericMessagingPlugin.Services.Repositories.Messages
{
    class OnlineMessageRepository
    {
        public OnlineMessageRepository()
        {
        }
    }
}
