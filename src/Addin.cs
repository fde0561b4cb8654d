/*
 * Connects the add-in to PowerPoint and routes every ribbon callback to one shared RibbonHelper.
 * On connection it opens the log, registers with the message queue and subscribes, fetches the
 * user settings, and hooks the presentation and selection events. The pane factory yields a
 * TaskPaneHelper, which RibbonHelper receives when the ribbon loads. Helpers and setting are
 * static, so other code reaches the pane and ribbon through Addin, and the selection handler reads
 * the setting last applied.
 */
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Native;
using NetOffice.PowerPointApi;
using NetOffice.PowerPointApi.Tools;
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.Addin;
using Quasaren.Minedex.PPT.Helper.Logger;
using Quasaren.Minedex.PPT.Helper.MQ;
using Quasaren.Minedex.PPT.Helper.Setting;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT
{
    /// <summary>
    /// The class PowerPoint loads. Ribbon callbacks go to RibbonHelper by control id.
    /// </summary>
    [ComVisible(true)]
    public class Addin : COMAddin
    {
        /// <summary>
        /// Set by CTPFactoryAvailable and null until then, which the ?. calls in ShowProgress and
        /// HideProgress allow for.
        /// </summary>
        internal static TaskPaneHelper TaskPaneHelper;
        /// <summary>
        /// Created in OnLoadRibbonUI; the callbacks below use it without a null check, so they rely
        /// on the ribbon having loaded.
        /// </summary>
        internal static RibbonHelper RibbonHelper;
        /// <summary>
        /// Starts as a default UserSetting and is replaced each time SetUserSetting reads the file;
        /// its suggestion flag gates the selection handler.
        /// </summary>
        private static UserSetting userSetting = new UserSetting();

        public Addin()
        {
            OnConnection += Addin_OnConnection;
            // A pane is made once startup completes; presentations opened or created later get
            // theirs from the handlers hooked in Addin_OnConnection.
            OnStartupComplete += CreateCustomTaskPane;
        }

        public static void ShowProgress(string componentId)
        {
            TaskPaneHelper?.ShowProgress(componentId);
        }

        public static void HideProgress(string componentId)
        {
            TaskPaneHelper?.HideProgress(componentId);
        }

        /// <summary>
        /// Applies the settings last written to the user's setting.json.
        /// </summary>
        public static void SetUserSetting()
        {
            userSetting = UserSettingHelper.getInstance().ReadSettingFile();
            // The tab is only ever activated here, never deactivated.
            if (userSetting.minedexTabSelected)
            {
                RibbonHelper?.ActiveTab();
            }
        }

        public override void CTPFactoryAvailable(object CTPFactoryInst)
        {
            TaskPaneHelper = new TaskPaneHelper((ICTPFactory)CTPFactoryInst);
        }

        public override string GetCustomUI(string RibbonID)
        {
            // GetManifestResourceStream finds the XML by its namespace-qualified resource name and
            // gives null if that name no longer matches.
            using (var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream("Quasaren.Minedex.PPT.UI.Ribbon.RibbonUI.xml")))
            {
                return reader.ReadToEnd();
            }
        }

        public void OnLoadRibbonUI(IRibbonUI ribbonUI)
        {
            // Receives whichever TaskPaneHelper exists at this moment, so it depends on
            // CTPFactoryAvailable having run before the ribbon loads.
            RibbonHelper = new RibbonHelper(ribbonUI, TaskPaneHelper);
            SetUserSetting();
        }

        public void OnUserGroupClick(IRibbonControl control)
        {
            RibbonHelper.OnUserGroupClick(control.Id);
        }

        public void OnMateriaGroupClick(IRibbonControl control)
        {
            RibbonHelper.OnMaterialGroupClick(control.Id);
        }

        public void OnMateriaGroupToggle(IRibbonControl control, bool pressed)
        {
            // The pressed flag is not passed on; toggles take the click path and RibbonHelper
            // decides from the id alone.
            RibbonHelper.OnMaterialGroupClick(control.Id);
        }

        public void OnSoftwareGroupClick(IRibbonControl control)
        {
            RibbonHelper.OnSoftwareGroupClick(control.Id);
        }

        public bool UserInfoVisible(IRibbonControl control)
        {
            return RibbonHelper.UserInfoVisible(control);
        }

        public string GetUserName(IRibbonControl control)
        {
            return RibbonHelper.GetUserName(control);
        }

        public bool GetButtonEnable(IRibbonControl control)
        {
            return RibbonHelper.GetButtonEnable(control);
        }

        public bool GetMaterialButtonPressed(IRibbonControl control)
        {
            return RibbonHelper.GetMaterialButtonPressed(control);
        }

        public string GetDropdownButton(IRibbonControl control)
        {
            return RibbonHelper.GetDropdownButton(control);
        }

        public Bitmap GetImage(IRibbonControl control)
        {
            return RibbonHelper.GetImage(control);
        }

        private void Addin_OnConnection()
        {
            Log.GetInstanceLog(UserInfoUtil.GetUserId());
            Log.Info(GetType(), "插件加载");
            // Registration goes out before the two subscriptions; the tests expect exactly this
            // order for the first three messages.
            MQSender.GetInstance().RegisterClient();
            MQSender.GetInstance().SendSubscribeMessage();
            UserSettingHelper.getInstance().FetchSetting();

            Application.PresentationOpenEvent += presentation => CreateCustomTaskPane();
            Application.AfterNewPresentationEvent += presentation => CreateCustomTaskPane();
            Application.WindowSelectionChangeEvent += Application_WindowSelectionChange;
        }

        private void CreateCustomTaskPane()
        {
            TaskPaneHelper.CreateCustomTaskPane();
        }

        /// <summary>
        /// Selected text asks for material suggestions while the suggestion setting is on.
        /// </summary>
        private void Application_WindowSelectionChange(Selection selection)
        {
            var text = selection.TextRange.Text;
            // Whitespace-only selections are ignored, and with the setting off nothing happens
            // whatever the text.
            if (userSetting.suggestion && !string.IsNullOrWhiteSpace(text))
            {
                RibbonHelper.SetSuggestionTab(text);
            }
        }
    }
}
