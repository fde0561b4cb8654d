using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Minedex;
using Newtonsoft.Json.Linq;
using PowerPoint;
using Quasaren.Minedex.PPT;
using Quasaren.Minedex.PPT.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quasaren.Minedex.PPT.Tests
{
    /// <summary>
    /// The Minedex stand-in and the add-in started in the PowerPoint stand-in, with config.json's
    /// server pointing at it, for the whole test run.
    /// </summary>
    public class World : IDisposable
    {
        public static readonly string AddinDir = Path.GetDirectoryName(typeof(Addin).Assembly.Location);
        public readonly string Workspace = Path.Combine(Path.GetTempPath(), "minedex-test-" + Guid.NewGuid().ToString("N"));
        public readonly string Config;
        public readonly ApiServer Api;
        public readonly AppRouter App;
        public HostForm Host;
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the values from before
        /// the test run changed them; savedUserInfo is null when the registry key or value is
        /// absent.
        /// </summary>
        private readonly string savedWorkspace = UserInfoUtil.GetWorkspace();
        private readonly string savedUserInfo = (string)Registry.CurrentUser.OpenSubKey(@"Software\Minedex\PPT")?.GetValue("userInfo");

        public World()
        {
            var port = FreePort();
            Config = $"{{ \"environment\": \"prod\", \"server\": \"http://127.0.0.1:{port}/\" }}";
            // Written before the host is started, so the add-in is loaded with the test server
            // already in place.
            System.IO.File.WriteAllText(Path.Combine(AddinDir, "config.json"), Config);
            Directory.CreateDirectory(Workspace);
            UserInfoUtil.SetWorkspace(Workspace);
            // Clearing the stored user makes the run start logged out.
            UserInfoUtil.SetUserInfo(null);
            Api = new ApiServer(port, Path.Combine(AddinDir, "data.json"));
            Api.Start();
            App = new AppRouter(Path.Combine(Workspace, "downloads"));
            App.Start();
            // Now and then under Mono the UI thread ends before the window is built: start it again.
            Exception startError = null;
            Func<bool> started = () => Host != null && Host.Started.IsSet;
            // Up to three tries; each waits at most 60 seconds, but stops early once the UI thread
            // has died.
            for (var tries = 0; tries < 3 && !started(); tries++)
            {
                var ui = new Thread(() =>
                {
                    try
                    {
                        // The form is built on the UI thread itself so its handle belongs to that
                        // thread, which Invoke in OnUi depends on.
                        Host = new HostForm(Path.Combine(Workspace, "课件.pptx"));
                    }
                    catch (Exception e)
                    {
                        startError = e;
                        return;
                    }
                    System.Windows.Forms.Application.Run(Host);
                }) { IsBackground = true };
                // Windows Forms needs a single-threaded apartment for the form and its dialogs.
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                WaitFor(() => started() || !ui.IsAlive, "host started", 60);
            }
            // Asserts the host came up, putting any exception from building the form into the
            // failure message.
            WaitFor(started, "host started " + startError, 1);
        }

        public void WriteConfig(string json)
        {
            // Swapped in whole, as the add-in may be reading it on another thread.
            var path = Path.Combine(AddinDir, "config.json");
            System.IO.File.WriteAllText(path + ".new", json);
            // File.Replace needs config.json to exist already, which the constructor ensures; the
            // null backup name keeps no copy of the old file.
            System.IO.File.Replace(path + ".new", path, null);
        }

        public T OnUi<T>(Func<T> func)
        {
            // Invoke blocks until func has run on the UI thread, and an exception thrown there
            // reaches the caller.
            return (T)Host.Invoke(func);
        }

        public void OnUi(Action action)
        {
            Host.Invoke(action);
        }

        /// <summary>The bodies of what the add-in published under that event name.</summary>
        public JObject[] Published(string eventName)
        {
            lock (App.Messages)
            {
                // Only entries whose action is "publish" count; event_body is a JSON string and is
                // parsed again into an object.
                return App.Messages.Where(m => (string)m["event_name"] == eventName && (string)m["action"] == "publish")
                    .Select(m => JObject.Parse((string)m["event_body"])).ToArray();
            }
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            // Polls every 50 ms until the condition holds or the deadline passes.
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            // The condition is checked once more, so one that comes true just at the deadline
            // still passes.
            Assert.True(condition(), "waited for " + what);
        }

        public void Dispose()
        {
            // Closed first, so the add-in is disconnected while the servers it talks to are still
            // running.
            OnUi(() => Host.Close());
            App.Stop();
            Api.Stop();
            UserInfoUtil.SetWorkspace(savedWorkspace);
            UserInfoUtil.SetUserInfo(savedUserInfo);
            Directory.Delete(Workspace, true);
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port, which is read and then released
            // for the API server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Test classes in the "host" collection share one World, created before the first of them runs
    /// and disposed after the last.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<World>
    {
    }
}
