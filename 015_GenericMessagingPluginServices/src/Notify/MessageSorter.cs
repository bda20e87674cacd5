/*
 * Declares an internal class with no members; it holds no state and does nothing.
 */
using System.Linq.Expressions;
using GenericMessagingPlugin.Model;

namespace GenericMessagingPlugin.Services.Notify
{
    class MessageSorter
    {
    }
}
