// Stand-in for the material client program's message router (NetMQ router on 58585): keeps the
// clients and their subscriptions, prints what they publish, downloads a material that is to be
// inserted and answers minedex_insert_result, and sends login_msg.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NetMQ;
using NetMQ.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Minedex
{
    public class AppRouter
    {
        /// <summary>Each message received, with the sending client's id as "from".</summary>
        public readonly List<JObject> Messages = new List<JObject>();
        public readonly Dictionary<string, HashSet<string>> Subscribers = new Dictionary<string, HashSet<string>>();
        public readonly HashSet<string> Clients = new HashSet<string>();
        private readonly string downloadDir;
        private readonly RouterSocket socket = new RouterSocket();
        private readonly NetMQPoller poller = new NetMQPoller();

        public AppRouter(string downloadDir)
        {
            this.downloadDir = downloadDir;
            socket.ReceiveReady += (sender, e) => Receive(e.Socket.ReceiveMultipartMessage());
            poller.Add(socket);
        }

        public void Start()
        {
            socket.Bind("tcp://127.0.0.1:58585");
            poller.RunAsync();
        }

        public void Stop()
        {
            poller.Stop();
            socket.Dispose();
        }

        /// <summary>
        /// What the app sends when a user logs in ("1") or out ("0") there.
        /// </summary>
        public void SendLogin(string userId)
        {
            var body = new JObject { ["status"] = userId == null ? "0" : "1", ["userid"] = userId, ["minedex_id"] = userId };
            Task.Factory.StartNew(() => Send("login_msg", body), CancellationToken.None, TaskCreationOptions.None, poller);
        }

        private void Receive(NetMQMessage message)
        {
            var client = message.First.ConvertToString();
            var json = JObject.Parse(message.Last.ConvertToString(Encoding.UTF8));
            json["from"] = client;
            lock (Messages)
            {
                Messages.Add(json);
            }
            Console.WriteLine($"app: {client} {json.ToString(Formatting.None)}");
            var eventName = (string)json["event_name"];
            switch ((string)json["action"])
            {
                case "register":
                case "activate":
                    Clients.Add(client);
                    break;
                case "subscribe":
                    if (!Subscribers.ContainsKey(eventName))
                    {
                        Subscribers[eventName] = new HashSet<string>();
                    }
                    Subscribers[eventName].Add(client);
                    break;
                case "publish":
                    Publish(eventName, JObject.Parse((string)json["event_body"]));
                    break;
            }
        }

        private void Publish(string eventName, JObject body)
        {
            var sortId = (string)body["sortid"];
            if (eventName == "click_ribbon")
            {
                Console.WriteLine($"app: opens {sortId}/{body["restype"]} for {body["ppt_full_name"]}");
            }
            else if (eventName == "new_window")
            {
                Console.WriteLine($"app: opens a window {body["window_width"]}x{body["window_height"]} on {body["load_url"]}");
            }
            else if (sortId == "minedex_login")
            {
                Console.WriteLine($"app: {body["type"]} of {body["account"]}");
            }
            else if (sortId == "minedex_insert")
            {
                Insert((JObject)JObject.Parse((string)body["data"])["component"]);
            }
        }

        private void Insert(JObject component)
        {
            var id = (string)component["id"];
            var result = new JObject { ["sortid"] = "minedex_insert", ["id"] = id, ["percent"] = "100", ["state"] = "1" };
            try
            {
                var url = (string)component["file"];
                var folder = Directory.CreateDirectory(Path.Combine(downloadDir, id)).FullName;
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, Path.Combine(folder, Path.GetFileName(new Uri(url).LocalPath)));
                }
                Console.WriteLine($"app: inserts {id} from {folder}");
            }
            catch (Exception e)
            {
                result["percent"] = "0";
                result["state"] = "-1";
                result["msg"] = e.Message;
            }
            Send("minedex_insert_result", result);
        }

        private void Send(string eventName, JObject body)
        {
            var message = new JObject { ["event_name"] = eventName, ["event_body"] = body.ToString(Formatting.None) }.ToString(Formatting.None);
            Console.WriteLine($"app: sends {message}");
            HashSet<string> clients;
            if (!Subscribers.TryGetValue(eventName, out clients))
            {
                return;
            }
            foreach (var client in clients)
            {
                socket.SendMoreFrame(client).SendMoreFrameEmpty().SendFrame(message);
            }
        }
    }
}
