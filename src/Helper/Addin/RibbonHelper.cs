/*
 * Backs the add-in's ribbon tab. PowerPoint calls the public callbacks to ask for each control's
 * visibility, label, enabled state, pressed state, image and dropdown XML, and to report clicks.
 * Clicks are routed by control id to actions, most of which check the network first. An action
 * then opens a form, a browser page, a message-channel window, or the task pane through
 * TaskPaneHelper. The three material buttons behave as a radio group whose state lives in a
 * dictionary, and changing it calls Invalidate so the ribbon asks again. The user's avatar is read
 * from the workspace folder and downloaded in the background when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using NetOffice.OfficeApi;
using Quasaren.Minedex.PPT.Config;
using Quasaren.Minedex.PPT.Constant;
using Quasaren.Minedex.PPT.Helper.File;
using Quasaren.Minedex.PPT.Helper.Http;
using Quasaren.Minedex.PPT.Helper.Logger;
using Quasaren.Minedex.PPT.Helper.MQ;
using Quasaren.Minedex.PPT.Properties;
using Quasaren.Minedex.PPT.UI.WinForm;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Helper.Addin
{
    internal class RibbonHelper
    {
        private NetOffice.OfficeApi.Native.IRibbonUI _Ribbon;
        private TaskPaneHelper _TaskPaneHelper;
        /// <summary>
        /// Set once from the login state when the helper is built. After that it changes only
        /// through SetButtonEnable, and GetButtonEnable returns it for every control.
        /// </summary>
        private bool ribbonButtonEnable = UserInfoUtil.GetIsLogin();
        /// <summary>
        /// Keys are the three material button ids. At most one value is true, because every setter
        /// rebuilds the dictionary before marking a key.
        /// </summary>
        private Dictionary<string, bool> MaterialGroupPressedDict;

        public RibbonHelper(NetOffice.OfficeApi.Native.IRibbonUI ribbon, TaskPaneHelper taskPaneHelper)
        {
            _Ribbon = ribbon;
            _TaskPaneHelper = taskPaneHelper;
            // Fills the dictionary before any ribbon callback reads it. GetSelectedMaterialButton
            // and GetMaterialGroupPressed would throw on a null dictionary.
            ResetMaterialGroup();
        }

        /// <summary>
        /// Dispatches by control id. Ids not listed fall through and do nothing.
        /// </summary>
        public void OnUserGroupClick(string controlId)
        {
            switch (controlId)
            {
                case "header":
                    UserLoginAction();
                    break;
                case "userInfo":
                    UserInfoAction();
                    break;
                case "logout":
                    UserLogoutAction();
                    break;
            }
        }

        /// <summary>
        /// componentLib, collection and downloadList share MaterialAction, which uses the id both
        /// as the task pane tab name and as the pressed-button key.
        /// </summary>
        public void OnMaterialGroupClick(string controlId)
        {
            switch (controlId)
            {
                case "store":
                    StoreAction();
                    break;
                case "componentLib":
                case "collection":
                case "downloadList":
                    MaterialAction(controlId);
                    break;
            }
        }

        public void OnSoftwareGroupClick(string controlId)
        {
            switch (controlId)
            {
                case "setting":
                    SettingAction();
                    break;
                case "feedback":
                    FeedbackAction();
                    break;
                case "update":
                    UpdateAction();
                    break;
            }
        }

        public void ActiveTab()
        {
            _Ribbon.ActivateTab("minedexTab");
        }

        /// <summary>
        /// Clears the pressed material button only when one is set, so no tab button looks selected
        /// while suggestions show and no needless ribbon refresh happens.
        /// </summary>
        public void SetSuggestionTab(string text)
        {
            _TaskPaneHelper.SetSuggestionTab(text);

            if (!GetSelectedMaterialButton().Equals(string.Empty))
            {
                SetMaterialGroupPressed(string.Empty);
            }
        }

        public bool UserInfoVisible(NetOffice.OfficeApi.IRibbonControl control)
        {
            return IsShowUserInfo(control);
        }
        
        public string GetUserName(NetOffice.OfficeApi.IRibbonControl control)
        {
            return GetUserNameDisplay(control);
        }

        public bool GetButtonEnable(NetOffice.OfficeApi.IRibbonControl control)
        {
            return ribbonButtonEnable;
        }
        
        /// <summary>
        /// Also clears the pressed button. An empty key matches no entry, and
        /// SetMaterialGroupPressed then invalidates, so the ribbon re-reads every enabled state.
        /// </summary>
        public void SetButtonEnable(bool status)
        {
            ribbonButtonEnable = status;

            SetMaterialGroupPressed(string.Empty);
        }

        
        public bool GetMaterialButtonPressed(NetOffice.OfficeApi.IRibbonControl control)
        {
            return GetMaterialGroupPressed(control.Id);
        }

        /// <summary>
        /// Returns the first key whose value is true, or string.Empty when none is, so callers
        /// compare with string.Empty to learn whether a button is pressed.
        /// </summary>
        public string GetSelectedMaterialButton()
        {
            foreach (KeyValuePair<string, bool> item in MaterialGroupPressedDict)
            {
                if (item.Value)
                {
                    return item.Key;
                }
            }

            return string.Empty;
        }

        public string GetDropdownButton(NetOffice.OfficeApi.IRibbonControl control)
        {
            return GetDropDownButtonXML();
        }

        public Bitmap GetImage(NetOffice.OfficeApi.IRibbonControl control)
        {
            return GetButtonImage(control);
        }

        /// <summary>
        /// Asks the ribbon to refresh. A failure is only logged, so callers, including the
        /// background avatar task, carry on.
        /// </summary>
        private void Invalidate()
        {
            try
            {
                _Ribbon.Invalidate();
            }
            catch (Exception e)
            {
                Log.Error(GetType(),"_Ribbon.Invalidate Exception: " + e.Message);
            }
        }
        private void UserLoginAction()
        {
            if (HandleBrokenNetwork())
            {
                return;
            }

            // The login form opens modeless and on top, and its URL carries the assembly version
            // as a query value.
            var loginForm = new LoginForm();
            loginForm.SetUrl($"{UrlConfig.LoginWebUrl}?version={CommonUtil.GetAssemblyVersion()}");
            loginForm.TopMost = true;
            loginForm.Show();
        }
        
        private void UserLogoutAction()
        {
            if (HandleBrokenNetwork())
            {
                return;
            }

            UserLoginUtil.Logout(true);
        }
        private void UserInfoAction()
        {
            if (HandleBrokenNetwork())
            {
                return;
            }

            // Opens the user page through the shell with the token and client type as query
            // values. If no user info is stored, the null token concatenates as empty text.
            Process.Start(UrlConfig.UserInfoUrl + "?token=" + UserInfoUtil.GetUserInfo()?.Token + "&clientType=" + CommonConstant.ClientType);
        }

        /// <summary>
        /// userInfo shows only when logged in and header only when logged out, so exactly one of
        /// the two is visible. Any other control is always visible.
        /// </summary>
        private bool IsShowUserInfo(NetOffice.OfficeApi.IRibbonControl control)
        {
            if (control.Id.Equals("userInfo"))
            {
                if (UserInfoUtil.GetIsLogin())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            if (control.Id.Equals("header"))
            {
                if (UserInfoUtil.GetIsLogin())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Labels end with a newline. A nickname longer than 10 characters is cut to its first 8
        /// plus "...", so an 11-character name shows 8 characters and the dots, while a
        /// 10-character name shows whole. An empty nickname gives just the newline, header gets a
        /// fixed logged-out label, and other controls get null.
        /// </summary>
        private string GetUserNameDisplay(NetOffice.OfficeApi.IRibbonControl control)
        {
            if (control.Id.Equals("userInfo") && UserInfoUtil.GetIsLogin())
            {
                var nickName = UserInfoUtil.GetUserInfo()?.NickName;

                if (string.IsNullOrEmpty(nickName))
                {
                    return "\n";
                }

                if (nickName.Length > 10)
                {
                    return nickName.Substring(0, 8) + "...\n";
                }

                return nickName + "\n";
            }
            
            if (control.Id.Equals("header"))
            {
                return "未登录\n";
            }

            return null;
        }
        
        

        private void StoreAction()
        {
            Log.Info(GetType(),$"用户:{UserInfoUtil.GetUserInfo()?.NickName},点击星光精品");
            MQSender.GetInstance().OpenMinedexStore();
        }

        /// <summary>
        /// Shows the current presentation's pane, switches its tab to the clicked id, then marks
        /// that button pressed. If the active presentation has no pane, the first two steps do
        /// nothing but the button still shows as pressed.
        /// </summary>
        private void MaterialAction(string type)
        {
            if (HandleBrokenNetwork())
            {
                return;
            }

            Log.Info(GetType(), $"用户:{UserInfoUtil.GetUserInfo()?.NickName},点击{type}");

            _TaskPaneHelper.SetCustomTaskPaneVisibility(true);
            SetCustomPaneTab(type);

            SetMaterialGroupPressed(type);
        }

        private void SettingAction()
        {
            if (HandleBrokenNetwork())
            {
                return;
            }

            Log.Info(GetType(), $"用户:{UserInfoUtil.GetUserInfo()?.NickName},点击 偏好设置");

            var userFavoriteSettingForm = new UserFavoriteSettingForm();
            userFavoriteSettingForm.SetUrl();
            userFavoriteSettingForm.TopMost = true;
            userFavoriteSettingForm.Show();
        }

        private void FeedbackAction()
        {

            if (HandleBrokenNetwork())
            {
                return;
            }

            Log.Info(GetType(), $"用户:{UserInfoUtil.GetUserInfo()?.NickName},点击 意见反馈");
            var url = $"{UrlConfig.FeedbackUrl}?token={UserInfoUtil.GetUserToken()}&version={CommonUtil.GetAssemblyVersion()}";
            // Opens a 320 by 440 window through the message channel, with the user token and
            // assembly version in the URL.
            MQSender.GetInstance().OpenCommonForm(url, "意见反馈", 320, 440, "", "", 1, "FF00CAAF", 0, 0);
        }
        
        private void UpdateAction()
        {
            if (HandleBrokenNetwork())
            {
                return;
            }

            Log.Info(GetType(), $"用户:{UserInfoUtil.GetUserInfo()?.NickName},点击 更新");
            MQSender.GetInstance().OpenUpdateForm();
        }

        /// <summary>
        /// Matched against manifest resource names without regard to case. Returns null when no
        /// such resource is embedded.
        /// </summary>
        private string GetDropDownButtonXML()
        {
            return GetResourceText("Quasaren.Minedex.PPT.UI.Ribbon.DropdownButton.xml");
        }
        
        
        /// <summary>
        /// Each call builds a new Bitmap from resources. Unknown ids get the collection image.
        /// </summary>
        private Bitmap GetButtonImage(NetOffice.OfficeApi.IRibbonControl control)
        {
            switch (control.Id)
            {
                case "header":
                    return new Bitmap(Resources.headImg);
                case "store":
                    return new Bitmap(Resources.store);
                case "componentLib":
                    return new Bitmap(Resources.material);
                case "collection":
                    return new Bitmap(Resources.collection);
                case "downloadList":
                    return new Bitmap(Resources.offline);
                case "setting":
                    return new Bitmap(Resources.setting);
                case "feedback":
                    return new Bitmap(Resources.feedback);
                case "update":
                    return new Bitmap(Resources.update);
                case "userInfo":
                    return GetUserHeadImage(control);
                default:
                    return new Bitmap(Resources.collection);
            }
        }
        
        /// <summary>
        /// For a logged-in user without a cached avatar, this returns the default now. It then
        /// downloads in the background and invalidates once the file is saved, so the next
        /// callback finds it.
        /// </summary>
        private Bitmap GetUserHeadImage(NetOffice.OfficeApi.IRibbonControl control)
        {
            var defaultBitmap = new Bitmap(Resources.headImg);

            if (!UserInfoUtil.GetIsLogin())
            {
                return defaultBitmap;
            }

            var localBitmap = GetLocalHeadImage();
            if (localBitmap != null)
            {
                return localBitmap;
            }

            Task.Run(() =>
            {
                if (DownloadUserHeadImage())
                {
                    Invalidate();
                }
            });

            return defaultBitmap;
        }

        /// <summary>
        /// Returns null when no avatar file exists for the current user id. The Bitmap keeps that
        /// file open for as long as it lives.
        /// </summary>
        private Bitmap GetLocalHeadImage()
        {
            var userId = UserInfoUtil.GetUserId();
            var path = WorkspaceInitor.Instance().GetAvatarFilePath(userId);
            if (!System.IO.File.Exists(path))
            {
                return null;
            }

            return new Bitmap(path);
        }

        /// <summary>
        /// Does nothing and returns false when the API returns no image.
        /// </summary>
        private bool DownloadUserHeadImage()
        {
            var userId = UserInfoUtil.GetUserId();
            var path = WorkspaceInitor.Instance().GetAvatarFilePath(userId);
            var image = UserApi.GetUserHeadImage();
            if (image == null)
            {
                return false;
            }
            // The downloaded image and the Bitmap copy are both disposed once the file is written.
            using (image)
            using (var bitmap = new Bitmap(image))
            {
                bitmap.Save(path);
            }
            return true;
        }
        


        /// <summary>
        /// Scans every manifest resource name and returns the whole text of the first
        /// case-insensitive match, or null if none matches.
        /// </summary>
        private string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for(int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if(resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Shows a toast and returns true when the network check fails. Callers return early on
        /// true.
        /// </summary>
        private bool HandleBrokenNetwork()
        {
            if (!InternetUtil.CheckNetworkStatus())
            {
                new Toast("网络已断开，请稍后重试").Show();
                return true;
            }

            return false;
        }
        
        private void SetCustomPaneTab(string componentTab)
        {
            _TaskPaneHelper.SetComponentTab(componentTab);
        }


        /// <summary>
        /// Rebuilds all three keys as false, then marks type if it is a material id, so an empty or
        /// other string leaves none pressed. It always invalidates so the ribbon re-reads pressed
        /// states.
        /// </summary>
        private void SetMaterialGroupPressed(string type)
        {
            ResetMaterialGroup();

            if (MaterialGroupPressedDict.ContainsKey(type))
            {
                MaterialGroupPressedDict[type] = true;
            }
            
            Invalidate();
        }
        
        /// <summary>
        /// Ids outside the material group report not pressed.
        /// </summary>
        private bool GetMaterialGroupPressed(string type)
        {
            if (MaterialGroupPressedDict.ContainsKey(type))
            {
                return MaterialGroupPressedDict[type];
            }
            
            return false;
        }
        
        /// <summary>
        /// Replaces the dictionary with a new one rather than clearing it. These three ids are the
        /// only keys the pressed state ever has.
        /// </summary>
        private void ResetMaterialGroup()
        {
            MaterialGroupPressedDict = new Dictionary<string, bool>();
            
            MaterialGroupPressedDict.Add("componentLib", false);
            MaterialGroupPressedDict.Add("collection", false);
            MaterialGroupPressedDict.Add("downloadList", false);
        }
    }
}
