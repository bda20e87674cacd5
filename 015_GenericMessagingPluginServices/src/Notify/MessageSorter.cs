/*
 * Declares an internal class with no members; it holds no state and does nothing.
 */
using System.Linq.Expressions;
using GenericMessagingPlugin.Model;
using ContractCriteria = Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Criterias;

namespace GenericMessagingPlugin.Services.Notify
{
    class MessageSorter
    {
    }
}
