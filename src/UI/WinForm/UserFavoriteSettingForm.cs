/*
 * Opens the preference page in an embedded browser with the stored user token in the query string.
 * SetUrl must be called after construction, or nothing loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quasaren.Minedex.PPT.Config;
using Quasaren.Minedex.PPT.Helper.Setting;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.UI.WinForm
{
    /// <summary>
    /// Shows the preference page; the settings it saved are fetched and applied when it closes.
    /// </summary>
    public class UserFavoriteSettingForm : Form
    {
        private readonly WebBrowser webBrowser = new WebBrowser { Dock = DockStyle.Fill };

        public UserFavoriteSettingForm()
        {
            Text = "偏好设置";
            ClientSize = new Size(480, 400);
            Controls.Add(webBrowser);
        }

        public void SetUrl()
        {
            // The token is read from the registry when this runs. With no user logged in it is
            // null, and the address ends in an empty "token=".
            webBrowser.Navigate($"{UrlConfig.UserFavoriteSettingUrl}?token={UserInfoUtil.GetUserToken()}");
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Runs after base.OnFormClosed, so the FormClosed handlers have already run when the
            // fetch starts.
            UserSettingHelper.getInstance().FetchSetting();
        }
    }
}
