/*
 * Contract returning the category policy entries for one app, fetched asynchronously.
 */
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Preferences
{
    public interface IPolicyAgent
    {
        Task<List<CategoryGetPreference>> GetAppCategoryPoliciesAsync(string appId);
    }
}
