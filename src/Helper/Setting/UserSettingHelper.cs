/*
 * Keeps the user's settings in a per-user JSON file. FetchSetting obtains the setting in the
 * background, writes the file, then calls Addin.SetUserSetting. ReadSettingFile loads the file
 * back and falls back to defaults on failure.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.File;
using Quasaren.Minedex.PPT.Helper.Http;
using Quasaren.Minedex.PPT.Helper.Logger;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Helper.Setting {
    public class UserSettingHelper {

        private static UserSettingHelper helper;

        private UserSettingHelper() { }

        public static UserSettingHelper getInstance() {
            if (helper == null) {
                helper = new UserSettingHelper();
            }
            return helper;
        }


        public void FetchSetting() {
            // Runs on a thread-pool task, so FetchSetting returns before the setting is fetched or
            // written.
            System.Threading.Tasks.Task.Run(() => {
                var userSetting = new UserSetting();
                var enableTest = ConfigUtil.GetConfigValue("enableTest");
                // Test mode applies only when the config value's string is exactly "True". It then
                // uses a fixed setting with the tab and suggestions enabled, without any request.
                if (enableTest != null && enableTest.ToString().Equals(bool.TrueString)) {
                    userSetting = GetEnabledUserSetting();
                }
                else if (UserInfoUtil.GetIsLogin()) {
                    userSetting = UserApi.GetUserSetting();
                }
                // When the user is not logged in and test mode is off, the default UserSetting is
                // still written. Only a null from UserApi.GetUserSetting leaves both the file and
                // Addin untouched.
                if (userSetting != null) {
                    WriteSettingFile(userSetting);
                    global::Quasaren.Minedex.PPT.Addin.SetUserSetting();
                }
            });
        }

        public UserSetting ReadSettingFile() {
            // The path depends on the current user id, so each user reads and writes a separate
            // file.
            var filePath = WorkspaceInitor.Instance().GetUserSettingFilePath(UserInfoUtil.GetUserId());
            try {
                return JsonConvert.DeserializeObject<UserSetting>(System.IO.File.ReadAllText(filePath));
            }
            catch (Exception error) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, error.Message);
                // A missing or unparsable file is logged and yields a default UserSetting instead
                // of an exception.
                return new UserSetting();
            }
        }

        private void WriteSettingFile(UserSetting setting) {
            var filePath = WorkspaceInitor.Instance().GetUserSettingFilePath(UserInfoUtil.GetUserId());
            try {
                var settingJsonStr = JsonConvert.SerializeObject(setting);
                System.IO.File.WriteAllText(filePath, settingJsonStr);
            }
            catch (Exception error) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, error.Message);
            }
        }

        private UserSetting GetEnabledUserSetting() {
            return new UserSetting() {
                minedexTabSelected = true,
                suggestion = true
            };
        }
    }
}
