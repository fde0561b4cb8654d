/*
 * Login and logout both end in AfterLoginChange, which reads the user id back from the registry.
 * The registry write must therefore come before it.
 */
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.File;
using Quasaren.Minedex.PPT.Helper.Logger;
using Quasaren.Minedex.PPT.Helper.MQ;
using Quasaren.Minedex.PPT.Helper.Setting;

namespace Quasaren.Minedex.PPT.Util
{
    /// <summary>
    /// Changes the login and what follows it: ribbon, pane, log, settings and, when asked, the
    /// message to the app.
    /// </summary>
    public static class UserLoginUtil
    {
        public static void SaveLoginData(string userJson, bool notifyApp)
        {
            // Null or malformed JSON parses to null, and then nothing is stored, created or sent.
            var user = JsonUtil<User>.DeserializeObject(userJson);
            if (user == null)
            {
                return;
            }

            // This is stored first so that AfterLoginChange opens the log under this user's id.
            UserInfoUtil.SetUserInfo(userJson);
            WorkspaceInitor.Instance().InitUserDirectory(user.UserId);
            AfterLoginChange(true);
            if (notifyApp)
            {
                // Phone and Password come from the parsed JSON, so the password is sent only if
                // the JSON carried it, as it does when LoginForm sets it.
                MQSender.GetInstance().SendLoginMessage(user.Phone, user.Password, user.UserId);
            }
        }

        public static void Logout(bool notifyApp)
        {
            // Read before the value is cleared, because the user id and phone are still needed
            // after SetUserInfo(null).
            var user = UserInfoUtil.GetUserInfo();
            if (user == null)
            {
                return;
            }

            UserInfoUtil.SetUserInfo(null);
            WorkspaceInitor.Instance().RemoveAvatarFilePath(user.UserId);
            AfterLoginChange(false);
            if (notifyApp)
            {
                MQSender.GetInstance().SendLogoutMessage(user.Phone);
            }
        }

        private static void AfterLoginChange(bool isLogin)
        {
            // The log is reset and then reopened for the stored user id, which is null after a
            // logout.
            Log.SetLogNull();
            Log.GetInstanceLog(UserInfoUtil.GetUserId());
            // The null-conditional calls skip the ribbon and pane when they do not exist yet.
            Addin.RibbonHelper?.SetButtonEnable(isLogin);
            Addin.TaskPaneHelper?.ResetSelectTab();
            UserSettingHelper.getInstance().FetchSetting();
        }
    }
}
