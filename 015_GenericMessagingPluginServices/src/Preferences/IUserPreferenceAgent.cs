/*
 * Synchronous contract returning category preference entries for a given app ID as a list.
 */
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;
using System.Collections.Generic;

namespace GenericMessagingPlugin.Services.Preferences
{
    public interface IUserPreferenceAgent
    {
        List<CategoryGetPreference> GetAppCategoryPreferences(string appId);
    }
}
