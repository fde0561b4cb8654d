using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NetMQ;
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.MQ;
using Quasaren.Minedex.PPT.UI.WinForm;
using Quasaren.Minedex.PPT.Util;
using Xunit;

namespace Quasaren.Minedex.PPT.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests : HostTests
    {
        public RuleTests(World world) : base(world)
        {
        }

        [Fact]
        public void WrongPasswordLogsNobodyIn()
        {
            Click("header");
            var form = OpenForm<LoginForm>();
            Assert.False(world.OnUi(() => form.Login("13800000001", "wrong")));
            Assert.False(UserInfoUtil.GetIsLogin());
            // The same LoginForm is still the one found, so a failed login neither closes nor
            // replaces it.
            Assert.Same(form, OpenForm<LoginForm>());
            // Closed on the UI thread so the form does not linger into later tests, which share
            // the same World and host.
            world.OnUi(() => form.Close());
        }

        [Fact]
        public void UserNameKeepsTenCharactersAndCutsLongerOnes()
        {
            // Three cases: exactly ten characters, eleven characters, and an empty name.
            foreach (var name in new[] { "一二三四五六七八九十", "一二三四五六七八九十一", "" })
            {
                var user = new User { UserId = "u9", NickName = name };
                world.OnUi(() => UserLoginUtil.SaveLoginData(JsonConvert.SerializeObject(user), false));
                // Names over ten characters keep their first eight and gain "..."; every label
                // ends in a newline, so the eleven-character name gives 一二三四五六七八...\n and the
                // empty name gives just \n.
                Assert.Equal(name.Length > 10 ? "一二三四五六七八...\n" : name + "\n", Get("userInfo", "getLabel"));
            }
            Assert.Null(Get("logout", "getLabel"));
        }

        [Fact]
        public void AvatarThatCannotBeDownloadedIsNotAskedForAgainAndAgain()
        {
            var user = new User { UserId = "u8", NickName = "赵老师", HeadImg = world.Api.BaseUrl + "oss/files/none.png" };
            world.OnUi(() => UserLoginUtil.SaveLoginData(JsonConvert.SerializeObject(user), false));
            // Counts the server's requests that name the avatar file, over a snapshot taken with
            // ToArray.
            System.Func<int> asked = () => world.Api.Requests.ToArray().Count(r => r.Contains("none.png"));
            World.WaitFor(() => asked() > 0, "avatar asked for");
            // One second after the first request the count is taken, and a second later it must be
            // unchanged; any retry inside that window would raise it.
            System.Threading.Thread.Sleep(1000);
            var count = asked();
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(count, asked());
        }

        [Fact]
        public void EachPresentationHasItsPaneAndTheActiveOneIsUsed()
        {
            var first = world.Host.App.ActivePresentation;
            var firstPane = Addin.TaskPaneHelper.GetCurrentTaskPane();
            // Opening a presentation selects it in the host's list, which makes it the active one,
            // so GetCurrentTaskPane now answers for it.
            world.OnUi(() => world.Host.OpenPresentation(UserFile("b.pptx"), true));
            var secondPane = Addin.TaskPaneHelper.GetCurrentTaskPane();
            Assert.NotSame(firstPane, secondPane);
            // The new presentation's pane exists but is not shown yet.
            Assert.False(secondPane.Visible);
            // Save As gives the presentation another name.
            world.Host.App.ActivePresentation.FullName = UserFile("c.pptx");
            // The pane is still found after the rename, so it is not looked up by the file name
            // alone.
            Assert.Same(secondPane, Addin.TaskPaneHelper.GetCurrentTaskPane());
            world.OnUi(() => world.Host.Activate(first));
            Assert.Same(firstPane, Addin.TaskPaneHelper.GetCurrentTaskPane());
        }

        [Fact]
        public void InsertResultStateZeroKeepsProgressAndBelowZeroLogsAndHides()
        {
            LogIn("13800000001", "minedex1");
            world.OnUi(() => Addin.TaskPaneHelper.SetCustomTaskPaneVisibility(true));
            world.OnUi(() => Addin.ShowProgress("m5"));
            // The result message is handed straight to the receiver on the test thread rather than
            // arriving over a socket.
            MQReceiver.GetInstance().ReceiveMessage(Result("m5", "0"));
            Assert.True(world.OnUi(ProgressShown));
            MQReceiver.GetInstance().ReceiveMessage(Result("m5", "-1"));
            Assert.False(world.OnUi(ProgressShown));

            // The test expects this download to fail; the doubled braces in the interpolated
            // string are literal JSON braces.
            world.OnUi(() => Pane.InsertComponent($"{{\"id\": \"m1\", \"file\": \"{world.Api.BaseUrl}oss/files/missing.svg\"}}"));
            World.WaitFor(() => !world.OnUi(ProgressShown), "failed insert hides progress");
            // The log folder sits under the logged-in user's id; ReadShared is used because the
            // add-in may still hold the log file open.
            World.WaitFor(() => Directory.GetFiles(UserFile("u1001", "log")).Any(f => ReadShared(f).Contains("下载素材m1出错")), "error logged");
        }

        [Fact]
        public void InsertDropsJsonThatDoesNotParse()
        {
            LogIn("13800000001", "minedex1");
            // Counted first because the World is shared, so earlier tests may already have
            // published under this name.
            var sent = world.Published("addin_help").Length;
            Assert.False(world.OnUi(() =>
            {
                Pane.InsertComponent("{\"id\": ");
                return ProgressShown();
            }));
            // Gives any publish 300 ms to arrive before the count is compared again.
            System.Threading.Thread.Sleep(300);
            Assert.Equal(sent, world.Published("addin_help").Length);
        }

        /// <summary>
        /// Builds a two-frame message: an empty first frame, then the event JSON, whose event_body
        /// is itself a serialized JSON string and so is encoded twice.
        /// </summary>
        private static NetMQMessage Result(string id, string state)
        {
            var message = new NetMQMessage();
            message.AppendEmptyFrame();
            var body = JsonConvert.SerializeObject(new { id, state, msg = "no space" });
            message.Append(JsonConvert.SerializeObject(new { event_name = "minedex_insert_result", event_body = body }));
            return message;
        }

        private static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets the file be opened while another handle still has it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
