using Microsoft.Win32;
using Quasaren.Minedex.PPT.Entity;

namespace Quasaren.Minedex.PPT.Util
{
    /// <summary>
    /// Keeps the workspace path and the logged-in user's JSON under the current user's registry
    /// key, so both survive a restart.
    /// </summary>
    public static class UserInfoUtil
    {
        private const string KeyPath = @"Software\Minedex\PPT";
        // Mono's file-backed registry gives wrong values when threads open the key at once.
        private static readonly object RegistryLock = new object();

        public static string GetWorkspace()
        {
            return GetValue("workspace");
        }

        public static void SetWorkspace(string path)
        {
            SetValue("workspace", path);
        }

        public static User GetUserInfo()
        {
            return JsonUtil<User>.DeserializeObject(GetValue("userInfo"));
        }

        /// <summary>
        /// A null JSON removes the user.
        /// </summary>
        public static void SetUserInfo(string userJson)
        {
            SetValue("userInfo", userJson);
        }

        public static bool GetIsLogin()
        {
            return GetUserInfo() != null;
        }

        public static string GetUserId()
        {
            return GetUserInfo()?.UserId;
        }

        public static string GetUserToken()
        {
            return GetUserInfo()?.Token;
        }

        private static string GetValue(string name)
        {
            lock (RegistryLock)
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key?.GetValue(name) as string;
            }
        }

        private static void SetValue(string name, string value)
        {
            lock (RegistryLock)
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                if (value == null)
                {
                    key.DeleteValue(name, false);
                }
                else
                {
                    key.SetValue(name, value);
                }
            }
        }
    }
}
