/*
 * Internal contract returning an app's category values as CategoryGetPreference entries, fetched
 * asynchronously.
 */
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Preferences
{
    internal interface IPreferencesManager
    {
        Task<List<CategoryGetPreference>> GetAppCategoryValuesAsync(string appId);
    }
}
