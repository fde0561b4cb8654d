/*
 * Lays out the add-in's folders on disk under one root. The root is read from user settings, and
 * if it is missing or absent on disk, it is placed on a chosen drive and saved back. Below the
 * root each user id gets a folder with component, user and log subfolders, and a null or empty id
 * maps to a shared "public" folder. The directory getters other than GetCoverImageDir create what
 * they name, so callers can write to the returned path at once. The root is resolved once, when
 * Instance first builds the object.
 */
using System;
using System.IO;
using System.Threading;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Helper.File
{
    internal class WorkspaceInitor
    {
        private static WorkspaceInitor workspaceInitor;
        /// <summary>
        /// Static and set by InitBasePath during the first construction. GetBasePath builds every
        /// path from it.
        /// </summary>
        private static string rootPath;
        private WorkspaceInitor()
        {
            InitBasePath();
        }

        public static WorkspaceInitor Instance()
        {
            if (workspaceInitor == null)
            {
                workspaceInitor = new WorkspaceInitor();
            }

            return workspaceInitor;
        }

        /// <summary>
        /// Creates the user's component, user and log folders up front and discards the returned
        /// paths.
        /// </summary>
        public void InitUserDirectory(string userId)
        {
            GetComponentDir(userId);
            GetUserDir(userId);
            GetLogDir(userId);
        }

        private static void InitBasePath()
        {
            rootPath = UserInfoUtil.GetWorkspace();
            if (rootPath == null || !Directory.Exists(rootPath))
            {
                // The chosen root is stored in settings and created, so the next run finds it on
                // disk and keeps it.
                rootPath = Path.Combine(GetAvailableDrive(), "minedexPPT");
                UserInfoUtil.SetWorkspace(rootPath);
                Directory.CreateDirectory(rootPath);
            }
        }

        /// <summary>
        /// Takes the first ready fixed drive other than C:, and falls back to C:\. Example: with
        /// fixed drives C: and D:, the root becomes D:\minedexPPT.
        /// </summary>
        private static string GetAvailableDrive()
        {
            foreach (var item in DriveInfo.GetDrives())
            {
                if (item.IsReady && item.DriveType == DriveType.Fixed && item.Name != @"C:\")
                {
                    return item.Name;
                }
            }

            return @"C:\";
        }

        /// <summary>
        /// User id "42" gives &lt;root&gt;\42, and a null or empty id gives &lt;root&gt;\public.
        /// The folder is created if it is missing.
        /// </summary>
        private string GetBasePath(string userId)
        {
            var workspace = rootPath;

            if (!string.IsNullOrEmpty(userId))
            {
                workspace = Path.Combine(workspace, userId);
            }
            else
            {
                workspace = Path.Combine(workspace, "public");
            }

            Directory.CreateDirectory(workspace);
            return workspace;
        }

        public string GetComponentDir(string userId)
        {
            var path = Path.Combine(GetBasePath(userId), "component");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// One folder per component, such as &lt;root&gt;\42\component\&lt;componentId&gt;, created
        /// on demand.
        /// </summary>
        public string GetComponentDir(string userId, string componentId)
        {
            var workspace = Path.Combine(GetComponentDir(userId), componentId);
            Directory.CreateDirectory(workspace);
            return workspace;
        }

        /// <summary>
        /// Only tests the component's own folder, but building the path still creates the user's
        /// component folder.
        /// </summary>
        public bool CheckComponentDir(string userId, string componentId)
        {
            return Directory.Exists(Path.Combine(GetComponentDir(userId), componentId));
        }

        public string GetUserDir(string userId)
        {
            var path = Path.Combine(GetBasePath(userId), "user");
            Directory.CreateDirectory(path);
            return path;
        }

        public string GetLogDir(string userId)
        {
            // The trailing slash makes the returned path end with a separator, as in
            // <root>\42\log/.
            var path = Path.Combine(GetBasePath(userId), "log/");
            Directory.CreateDirectory(path);
            return path;
        }

        public string GetCoverImageDir()
        {
            return "";
        }

        public string GetActivityDir()
        {
            // Activity data lives in the shared public folder whatever the user.
            var path = Path.Combine(GetBasePath(null), "activity/");
            Directory.CreateDirectory(path);
            return path;
        }

        public string GetActivityFilePath()
        {
            return Path.Combine(GetActivityDir(), "activity.json");
        }

        public string GetAvatarFilePath(string userId)
        {
            return Path.Combine(GetUserDir(userId), string.Format("{0}.png", userId));
        }

        /// <summary>
        /// Deletion runs on a background task after a 2-second wait. Any error, such as the file
        /// being in use, is swallowed and the caller is not told.
        /// </summary>
        public void RemoveAvatarFilePath(string userId)
        {
            var avatarFilePath = GetAvatarFilePath(userId);

            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    Thread.Sleep(2000);
                    System.IO.File.Delete(avatarFilePath);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// The per-user settings file sits beside the avatar in the user folder.
        /// </summary>
        public string GetUserSettingFilePath(string userId)
        {
            return Path.Combine(GetUserDir(userId), "setting.json");
        }
    }
}
