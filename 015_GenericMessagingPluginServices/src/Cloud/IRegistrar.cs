/*
 * Contract for registering a user identity against a base URL, reporting success as a bool; a flag
 * can force a fresh registration even when one already exists.
 */
using EvritraAppsApi.Models.Identity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Cloud
{
    public interface IRegistrar
    {
        Task<bool> RegisterAsync(UserIdentity userIdentity, Uri upeBaseUrl, bool forceRegister, IEnumerable<string> publicKeys);
    }
}
