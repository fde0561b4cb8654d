/*
 * Drives the add-in in a host harness, one test per user-facing job, through the ribbon, the task
 * pane, forms, and the message and API traffic the shared World fixture records. HostTests resets
 * each test to logged out with no active tab, and its helpers run ribbon and form access on the UI
 * thread through world.OnUi. Await counts messages already published under an event before acting,
 * then waits for a new one. Tests that change the config or stop the API restore them in finally
 * blocks, since the fixture is shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PowerPoint;
using Quasaren.Minedex.PPT.Config;
using Quasaren.Minedex.PPT.Helper.File;
using Quasaren.Minedex.PPT.Helper.Http;
using Quasaren.Minedex.PPT.UI.Control;
using Quasaren.Minedex.PPT.UI.WinForm;
using Quasaren.Minedex.PPT.Util;
using Xunit;
using Forms = System.Windows.Forms;

namespace Quasaren.Minedex.PPT.Tests
{
    /// <summary>
    /// One test a job of JOBS.md, through the add-in started in the PowerPoint stand-in.
    /// </summary>
    public class JobTests : HostTests
    {
        public JobTests(World world) : base(world)
        {
        }

        [Fact]
        public void J1_LoadLogsRegistersAndMakesPaneRibbonAndSettings()
        {
            // While no user is logged in, the log sits in the public folder.
            Assert.NotEmpty(Directory.GetFiles(UserFile("public", "log"), "*.log"));
            // Only the first three messages count: registration, then the two subscriptions, in
            // that order.
            var first = world.App.Messages.ToArray().Take(3).Select(m => m["action"] + ":" + m["event_name"]);
            Assert.Equal(new[] { "register:", "subscribe:login_msg", "subscribe:minedex_insert_result" }, first);
            var pane = world.Host.Panes.Panes.First();
            Assert.Equal(340, pane.Width);
            Assert.Equal(NetOffice.OfficeApi.Enums.MsoCTPDockPosition.msoCTPDockPositionRight, pane.DockPosition);
            Assert.IsType<ComponentUserControl>(pane.ContentControl);
            Assert.Equal("未登录\n", Get("header", "getLabel"));
            Assert.True(File.Exists(UserFile("public", "user", "setting.json")));
        }

        [Fact]
        public void J2_LoginFromRibbon()
        {
            Click("header");
            var form = OpenForm<LoginForm>();
            // Await returns the addin_help message the login publishes, once the form's Login call
            // has succeeded on the UI thread.
            var message = Await("addin_help", () => Assert.True(world.OnUi(() => form.Login("13800000001", "minedex1"))));
            // A successful login closes the form.
            Assert.Null(OpenForm<LoginForm>());
            Assert.Equal("u1001", UserInfoUtil.GetUserId());
            Assert.Equal("李老师\n", Get("userInfo", "getLabel"));
            // Logged in: user info shown, header hidden, logout enabled.
            Assert.Equal(new object[] { true, false, true }, new[] { Get("userInfo", "getVisible"), Get("header", "getVisible"), Get("logout", "getEnabled") });
            Assert.Equal("login 13800000001 minedex1 u1001", $"{message["type"]} {message["account"]} {message["password"]} {message["minedex_id"]}");
            // These happen after login returns, so they are polled: the per-user log, the cached
            // avatar and the tab activated by the settings fetched from the API.
            World.WaitFor(() => Directory.GetFiles(UserFile("u1001", "log")).Any(), "log in the user's folder");
            World.WaitFor(() => File.Exists(UserFile("u1001", "user", "u1001.png")), "avatar cached");
            World.WaitFor(() => Ribbon.ActiveTab == "minedexTab", "settings from the API applied");
        }

        [Fact]
        public void J3_LoginAndLogoutFromApp()
        {
            // Login and logout coming from the app must publish nothing on addin_help, checked by
            // comparing counts at the end.
            var sent = world.Published("addin_help").Length;
            world.App.SendLogin("u1002");
            World.WaitFor(() => true.Equals(Get("collection", "getEnabled")), "login from the app");
            // A long nickname is cut to eight characters followed by "...".
            Assert.Equal("Professo...\n", Get("userInfo", "getLabel"));
            // A null user id logs out.
            world.App.SendLogin(null);
            World.WaitFor(() => false.Equals(Get("collection", "getEnabled")), "logout from the app");
            Assert.False(UserInfoUtil.GetIsLogin());
            Assert.Equal(sent, world.Published("addin_help").Length);
        }

        [Fact]
        public void J4_LogoutClearsUserRibbonAvatarAndPane()
        {
            LogIn("13800000001", "minedex1");
            // Presses a material button so the test can see logout clear the pressed state and the
            // pane.
            Click("componentLib");
            var avatar = UserFile("u1001", "user", "u1001.png");
            World.WaitFor(() => File.Exists(avatar), "avatar cached");
            var message = Await("addin_help", () => Click("logout"));
            // The avatar goes a few seconds after logout, hence the longer wait.
            World.WaitFor(() => !File.Exists(avatar), "avatar removed", 5);
            Assert.Equal("logout 13800000001", $"{message["type"]} {message["account"]}");
            Assert.False(UserInfoUtil.GetIsLogin());
            Assert.Equal(new object[] { "未登录\n", false, false }, new[] { Get("header", "getLabel"), Get("logout", "getEnabled"), Get("componentLib", "getPressed") });
            Assert.Equal("about:blank", Pane.PageUrl);
        }

        [Fact]
        public void J5_UserInfoOpensTheBrowser()
        {
            LogIn("13800000001", "minedex1");
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is captured so the error text the click writes can be matched;
            // finally restores the console even if the click throws.
            Console.SetOut(output);
            try
            {
                Click("userInfo");
            }
            finally
            {
                Console.SetOut(console);
            }
            // Mono's Process.Start(url) throws here (DESIGN.md); the click got as far as it.
            Assert.Matches("Win32Exception(.|\n)*Process.Start(.|\n)*UserInfoAction", output.ToString());
        }

        [Fact]
        public void J6_StoreAsksTheApp()
        {
            LogIn("13800000001", "minedex1");
            var body = Await("click_ribbon", () => Click("store"));
            // The expected path uses forward slashes, so the host's backslashes are converted
            // before comparing.
            var fullName = world.Host.App.ActivePresentation.FullName.Replace('\\', '/');
            Assert.Equal($"click_res_center minedex_res 1 16.0 {fullName} u1001", $"{body["sortid"]} {body["restype"]} {body["is_office"]} {body["office_version"]} {body["ppt_full_name"]} {body["minedex_id"]}");
        }

        [Fact]
        public void J7_MaterialButtonsLoadTheirPage()
        {
            LogIn("13800000001", "minedex1");
            Click("collection");
            Assert.True(Addin.TaskPaneHelper.GetCustomTaskPaneVisibility());
            // The token in the address is the one the API issued for u1001.
            Assert.Equal($"{UrlConfig.ComponentCollectionWebUrl}?token=tok-u1001&category=collectionBox", Pane.PageUrl);
            Assert.Equal(new object[] { false, true, false }, new[] { "componentLib", "collection", "downloadList" }.Select(id => Get(id, "getPressed")));
            // Changes the page without a tab click, to see whether the next click reloads it.
            world.OnUi(() => Pane.SetWebBrowserUrl(Pane.PageUrl + "#page2"));
            // Clicking the tab already selected leaves the page alone and keeps the button
            // pressed.
            Click("collection");
            Assert.EndsWith("#page2", Pane.PageUrl);
            Assert.Equal(true, Get("collection", "getPressed"));
        }

        [Fact]
        public void J8_InsertSendsTheComponentCountsAndHidesProgress()
        {
            LogIn("13800000001", "minedex1");
            // The pane is made visible first, since the progress label is read from it.
            world.OnUi(() => Addin.TaskPaneHelper.SetCustomTaskPaneVisibility(true));
            var file = world.Api.BaseUrl + "oss/files/细胞.svg";
            var downloads = (int)world.Api.Data["materials"][0]["downloads"];
            var progress = false;
            // ProgressShown runs right after InsertComponent on the UI thread, so true means the
            // label was up before the insert finished.
            var body = Await("addin_help", () => progress = world.OnUi(() =>
            {
                Pane.InsertComponent($"{{\"id\": \"m1\", \"file\": \"\", \"webFile\": \"{file}\"}}");
                return ProgressShown();
            }));
            Assert.True(progress);
            Assert.Equal("minedex_insert", body["sortid"]);
            // With file empty, the message carries the webFile address as the component file.
            Assert.Equal(file, (string)JObject.Parse((string)body["data"])["component"]["file"]);
            // The API's download counter for m1 rises by one.
            World.WaitFor(() => (int)world.Api.Data["materials"][0]["downloads"] == downloads + 1, "download counted");
            World.WaitFor(() => !world.OnUi(ProgressShown), "progress hidden");
            // The downloaded file lands under downloads, then the material id, then its file name.
            Assert.True(File.Exists(UserFile("downloads", "m1", "细胞.svg")));
        }

        [Fact]
        public void J9_SelectedTextShowsSuggestionsWhenSettingIsOn()
        {
            LogIn("13800000001", "minedex1");
            World.WaitFor(() => Ribbon.ActiveTab == "minedexTab", "settings applied");
            Click("componentLib");
            // The trailing "!" does not reach the query; the expected q is the escaped "细胞 结构".
            SelectOnSlide("细胞 结构!");
            Assert.Equal($"{UrlConfig.ComponentSuggestWebUrl}?token=tok-u1001&q={Uri.EscapeDataString("细胞 结构")}", Pane.PageUrl);
            Assert.True(Addin.TaskPaneHelper.GetCustomTaskPaneVisibility());
            // A suggestion page is no tab, so no material button stays pressed.
            Assert.Equal(false, Get("componentLib", "getPressed"));

            // For the second user a selection must change neither the page nor the pressed button.
            LogIn("13800000002", "minedex2");
            World.WaitFor(() => File.Exists(UserFile("u1002", "user", "setting.json")), "settings written");
            // Pauses after the file appears before relying on the settings it holds.
            Thread.Sleep(300);
            Click("componentLib");
            var page = Pane.PageUrl;
            SelectOnSlide("叶绿体");
            Assert.Equal(page, Pane.PageUrl);
            Assert.Equal(true, Get("componentLib", "getPressed"));
        }

        [Fact]
        public void J10_PreferencesAreFetchedWrittenAndApplied()
        {
            // Counts earlier settings requests, so only a request made by this login satisfies the
            // wait.
            var fetched = world.Api.Requests.ToArray().Count(r => r.Contains("user/setting"));
            LogIn("13800000002", "minedex2");
            World.WaitFor(() => world.Api.Requests.ToArray().Count(r => r.Contains("user/setting")) > fetched, "settings from the API");
            Thread.Sleep(300);
            // Replace hits every "}", so the config must be flat: {"a": 1} becomes {"a": 1,
            // "enableTest": true }.
            world.WriteConfig(world.Config.Replace("}", ", \"enableTest\": true }"));
            try
            {
                Click("setting");
                var form = OpenForm<UserFavoriteSettingForm>();
                world.OnUi(() => form.Close());
                World.WaitFor(() => Ribbon.ActiveTab == "minedexTab", "the fixed enabled set applied");
                // The file must hold exactly this JSON, with both flags true.
                World.WaitFor(() => File.ReadAllText(UserFile("u1002", "user", "setting.json")) == "{\"minedexTabSelected\":true,\"suggestion\":true}", "the fixed enabled set written");
            }
            finally
            {
                world.WriteConfig(world.Config);
            }
        }

        [Fact]
        public void J11_FeedbackOpensAWindowInTheApp()
        {
            LogIn("13800000001", "minedex1");
            var body = Await("new_window", () => Click("feedback"));
            // The feedback window gets the address with token and assembly version, a size of 320
            // by 440, the header shown and this title bar colour.
            Assert.Equal($"{UrlConfig.FeedbackUrl}?token=tok-u1001&version={CommonUtil.GetAssemblyVersion()} 320 440 1 FF00CAAF",
                $"{body["load_url"]} {body["window_width"]} {body["window_height"]} {body["show_header"]} {body["title_bar_color"]}");
        }

        [Fact]
        public void J12_UpdateAsksTheApp()
        {
            // Works without a login.
            var body = Await("click_ribbon", () => Click("update"));
            Assert.Equal("click_about update", $"{body["sortid"]} {body["restype"]}");
        }

        [Fact]
        public void J13_OfflineShowsAToastAndNothingElse()
        {
            var sent = world.Published("new_window").Length;
            // With the API down, feedback shows only the offline toast: no settings form and no
            // new_window message.
            world.Api.Stop();
            try
            {
                Click("feedback");
                Assert.Equal("网络已断开，请稍后重试", world.OnUi(() => OpenForm<Toast>().Text));
                Assert.Null(OpenForm<UserFavoriteSettingForm>());
                // The toast closes by itself within five seconds.
                World.WaitFor(() => OpenForm<Toast>() == null, "toast gone", 5);
                Assert.Equal(sent, world.Published("new_window").Length);
            }
            finally
            {
                world.Api.Start();
            }
        }

        [Fact]
        public void J14_EnvironmentAndServerGiveTheAddresses()
        {
            // The address builders are private statics reached by reflection; args is null for the
            // parameterless ones.
            Func<string, object[], string> call = (name, args) => (string)typeof(UrlConfig).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            try
            {
                foreach (var env in new[] { "{\"environment\": \"dev\"}", "{\"environment\": \"test\"}", "{\"environment\": \"staging\"}", "{}" })
                {
                    world.WriteConfig(env);
                    // Expected domain: "dev" or "test" when the environment names one, otherwise
                    // "prod", so "staging" and an empty object both give prod.
                    var domain = env.Contains("dev") ? "dev" : env.Contains("test") ? "test" : "prod";
                    Assert.Equal(domain, call("getDomain", null));
                    // The website domain is www for prod and, for example, test-www for test.
                    Assert.Equal(domain == "prod" ? "www" : domain + "-www", call("getWebsiteDomain", null));
                    Assert.Equal($"https://{domain}.edu-portal.example/", call("getHost", new object[] { domain }));
                }
            }
            finally
            {
                world.WriteConfig(world.Config);
            }
            // With the restored config, the addresses are built on world.Api.BaseUrl.
            Assert.Equal(world.Api.BaseUrl + "api-suggestion-prod/component", UrlConfig.ComponentSegUrl);
            Assert.Equal(world.Api.BaseUrl + "www/user/portrait", UrlConfig.UserInfoUrl);
        }

        [Fact]
        public void J15_ApiCallsCarryTheTokenAndReadTheAnswer()
        {
            LogIn("13800000001", "minedex1");
            // The first user may use material m1; the second, logged in at the end, may not.
            Assert.True(ComponentApi.CheckComponentPermission("m1"));
            // Third-party login builds the user from the given JSON; the token comes back as tok-
            // plus the user id.
            var user = UserApi.ThirdPartyLogin("{\"userId\": \"u2001\", \"nickName\": \"王老师\"}", "key");
            Assert.Equal("u2001 tok-u2001 王老师", $"{user.UserId} {user.Token} {user.NickName}");
            Assert.Equal("开学季", OptActivityApi.GetActivity().title);
            UserLogApi.SetUserLoginInfo();
            UserLogApi.SetUserDevice();
            UserLogApi.SetLogs("log.txt");
            // The three log calls send in the background, so the test polls the API's request list
            // for all three paths.
            World.WaitFor(() => new[] { "log/login/info", "log/device", "log/upload" }.All(p => world.Api.Requests.ToArray().Any(r => r.Contains(p))), "logs sent");
            LogIn("13800000002", "minedex2");
            Assert.False(ComponentApi.CheckComponentPermission("m1"));
        }

        [Fact]
        public void J16_WorkspaceFoldersAndFileNames()
        {
            var workspace = WorkspaceInitor.Instance();
            workspace.InitUserDirectory("u7");
            // InitUserDirectory creates component, user and log under the user's folder.
            Assert.All(new[] { "component", "user", "log" }, dir => Assert.True(Directory.Exists(UserFile("u7", dir))));
            Assert.Equal(UserFile("u7", "component", "c1"), workspace.GetComponentDir("u7", "c1"));
            Assert.True(workspace.CheckComponentDir("u7", "c1"));
            Assert.Equal(UserFile("public", "activity", "activity.json"), workspace.GetActivityFilePath());
            // A null user id gives an avatar named ".png" in the public user folder.
            Assert.Equal(UserFile("public", "user", ".png"), workspace.GetAvatarFilePath(null));
            var url = "https://bucket.oss.example/dir/ab12.tar.gz";
            // From the address: file name ab12.tar.gz, the path after the host, and the first host
            // label as bucket. GetMd5 of the name drops only the last extension, giving ab12.tar.
            Assert.Equal("ab12.tar.gz dir/ab12.tar.gz bucket ab12.tar", $"{TaskUtil.GetFileName(url)} {TaskUtil.GetFilePath(url)} {TaskUtil.GetOssBucket(url)} {TaskUtil.GetMd5("ab12.tar.gz")}");
            // Spaces and non-ASCII characters in the path are kept as written.
            Assert.Equal("dir/细胞 图.svg", TaskUtil.GetFilePath("https://bucket.oss.example/dir/细胞 图.svg"));
        }
    }

    /// <summary>
    /// A test of the add-in in the host: it starts logged out, with no tab activated.
    /// </summary>
    [Collection("host")]
    public abstract class HostTests
    {
        /// <summary>
        /// Shared across the host collection, so state one test leaves is seen by the next; the
        /// constructor and the finally blocks undo it.
        /// </summary>
        protected readonly World world;

        protected HostTests(World world)
        {
            this.world = world;
            // Taken before Logout, while the previous user's id is still current.
            var avatar = WorkspaceInitor.Instance().GetAvatarFilePath(UserInfoUtil.GetUserId());
            // Every test starts logged out; Logout runs on the UI thread.
            world.OnUi(() => UserLoginUtil.Logout(false));
            // Logout removes the avatar about 2 s later, which must not happen during the test.
            World.WaitFor(() => !File.Exists(avatar), "avatar removed", 5);
            // Clears a tab left active by an earlier test's settings.
            world.Host.Ribbon.ActiveTab = null;
        }

        protected RibbonHost Ribbon => world.Host.Ribbon;

        /// <summary>
        /// Fetched on each use from the pane helper the add-in made.
        /// </summary>
        protected ComponentUserControl Pane => Addin.TaskPaneHelper.GetComponentUserControl();

        protected object Get(string id, string attribute) => world.OnUi(() => Ribbon.Get(id, attribute));

        protected void Click(string id) => world.OnUi(() => Ribbon.Click(id));

        /// <summary>
        /// Null when no such form is open; SingleOrDefault throws if two are.
        /// </summary>
        protected T OpenForm<T>() => world.OnUi(() => Forms.Application.OpenForms.OfType<T>().SingleOrDefault());

        /// <summary>
        /// A path under the test workspace root, for example UserFile("u1001", "log") for that
        /// user's log folder.
        /// </summary>
        protected string UserFile(params string[] parts) => Path.Combine(new[] { world.Workspace }.Concat(parts).ToArray());

        protected void LogIn(string phone, string password)
        {
            // Logs in through the API and saves the result without opening the login form.
            var user = UserApi.Login(phone, password);
            world.OnUi(() => UserLoginUtil.SaveLoginData(JsonConvert.SerializeObject(user), false));
        }

        /// <summary>Runs the action and answers the body that the add-in published next under that event.</summary>
        protected JObject Await(string eventName, Action action)
        {
            // Counting first keeps an earlier message for the same event from being taken as the
            // answer.
            var before = world.Published(eventName).Length;
            action();
            World.WaitFor(() => world.Published(eventName).Length > before, eventName);
            // The newest message is returned, even if the action published more than one.
            return world.Published(eventName).Last();
        }

        protected bool ProgressShown()
        {
            // The progress label is the pane's only Label; Single throws if that changes.
            return Pane.Controls.OfType<Forms.Label>().Single().Visible;
        }

        protected void SelectOnSlide(string text)
        {
            world.OnUi(() =>
            {
                // Text, select-all and the selection event all happen on the UI thread, so the
                // add-in's selection handler sees the new text.
                world.Host.Slide.Text = text;
                world.Host.Slide.SelectAll();
                world.Host.RaiseSelectionChange();
            });
        }
    }
}
