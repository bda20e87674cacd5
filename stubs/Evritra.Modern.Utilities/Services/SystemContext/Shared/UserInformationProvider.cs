// Stand-in for the maker's utility library: the signed-in user's identity (SID) and profile folder.
// The SID is the USER_SID setting (environment), else a stable value derived from the user's name;
// the profile folder is USERPROFILE, else the user's home folder.
using System;

namespace Evritra.Modern.Utilities.Services.SystemContext.Shared
{
    public class UserInformation
    {
        public string SID { get; set; }
        public string UserProfileFolder { get; set; }
    }

    public class UserInformationProvider
    {
        public static UserInformationProvider Instance { get; } = new UserInformationProvider();

        public UserInformation GetUserInformation()
        {
            var sid = Environment.GetEnvironmentVariable("USER_SID");
            if (string.IsNullOrEmpty(sid))
            {
                uint hash = 2166136261;
                foreach (var c in Environment.UserName)
                    hash = (hash ^ c) * 16777619;
                sid = "S-1-5-21-" + (hash % 1000000000) + "-1001";
            }
            var profile = Environment.GetEnvironmentVariable("USERPROFILE");
            return new UserInformation
            {
                SID = sid,
                UserProfileFolder = string.IsNullOrEmpty(profile) ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) : profile
            };
        }
    }
}
