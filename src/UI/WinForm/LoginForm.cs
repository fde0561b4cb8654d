using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;
using Quasaren.Minedex.PPT.Helper.Http;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.UI.WinForm
{
    /// <summary>
    /// Shows the login page, which calls Login through window.external.
    /// </summary>
    [ComVisible(true)]
    public class LoginForm : Form
    {
        private readonly WebBrowser webBrowser = new WebBrowser { Dock = DockStyle.Fill };

        public LoginForm()
        {
            Text = "登录";
            ClientSize = new Size(400, 520);
            webBrowser.ObjectForScripting = this;
            Controls.Add(webBrowser);
        }

        public void SetUrl(string url)
        {
            webBrowser.Navigate(url);
        }

        /// <summary>
        /// The password stays on the user, as the app's login message carries it. On a wrong
        /// account or password the form stays open and the answer is false.
        /// </summary>
        public bool Login(string account, string password)
        {
            var user = UserApi.Login(account, password);
            if (user == null)
            {
                return false;
            }

            user.Password = password;
            UserLoginUtil.SaveLoginData(JsonConvert.SerializeObject(user), true);
            Close();
            return true;
        }
    }
}
