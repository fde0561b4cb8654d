// Stand-in for the material server: answers the add-in's API calls on 127.0.0.1 from the data
// file, serves the avatar and material files, and prints each request with its answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Minedex
{
    public class ApiServer
    {
        public readonly string BaseUrl;
        public readonly JObject Data;
        /// <summary>Each request as "METHOD path body".</summary>
        public readonly List<string> Requests = new List<string>();
        private readonly string filesDir;
        private readonly HttpListener listener = new HttpListener();

        public ApiServer(int port, string dataFile)
        {
            BaseUrl = $"http://127.0.0.1:{port}/";
            Data = JObject.Parse(File.ReadAllText(dataFile));
            filesDir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "files");
            listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }

            var request = context.Request;
            var body = new StreamReader(request.InputStream).ReadToEnd();
            // The first folder stands for the host name: prod, www, api-suggestion-prod, oss, ...
            var parts = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/').Split(new[] { '/' }, 2);
            var path = parts.Length > 1 ? parts[1] : string.Empty;
            byte[] answer;
            string shown;
            lock (Data)
            {
                Requests.Add($"{request.HttpMethod} {path} {body}");
                var json = path.StartsWith("files/") ? null : Route(path, request, body);
                var file = Path.Combine(filesDir, Path.GetFileName(path));
                answer = json != null ? Encoding.UTF8.GetBytes(json.ToString(Formatting.None))
                    : path.StartsWith("files/") && File.Exists(file) ? File.ReadAllBytes(file) : null;
                shown = json?.ToString(Formatting.None) ?? (answer == null ? "404" : $"{answer.Length} bytes");
            }
            Console.WriteLine($"api: {request.HttpMethod} {request.Url.PathAndQuery} {body} -> {shown}");
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = path.EndsWith(".png") ? "image/png" : "application/json; charset=utf-8";
            if (answer != null)
            {
                context.Response.OutputStream.Write(answer, 0, answer.Length);
            }
            context.Response.Close();
        }

        private JToken Route(string path, HttpListenerRequest request, string body)
        {
            var users = (JArray)Data["users"];
            var user = users.FirstOrDefault(u => (string)u["token"] == request.Headers["token"]);
            var id = path.Split('/').Last();
            if (path == "api-addinppt/auth/account/login")
            {
                var form = HttpUtility.ParseQueryString(body);
                var found = users.FirstOrDefault(u => (string)u["phone"] == form["account"] && (string)u["password"] == form["password"]);
                return new JObject { ["msg"] = found == null ? "账号或密码错误" : "ok", ["userInfo"] = PublicUser(found) };
            }
            if (path.StartsWith("api-addinppt/auth/info/"))
            {
                return new JObject { ["userInfo"] = PublicUser(users.FirstOrDefault(u => (string)u["userId"] == id)) };
            }
            if (path == "api-hh/v1/user/upsert")
            {
                var info = JObject.Parse((string)JObject.Parse(body)["userInfo"]);
                var known = users.FirstOrDefault(u => (string)u["userId"] == (string)info["userId"]) as JObject;
                if (known == null)
                {
                    info["token"] = "tok-" + info["userId"];
                    users.Add(info);
                    known = info;
                }
                else
                {
                    known.Merge(info);
                }
                return new JObject { ["userInfo"] = PublicUser(known) };
            }
            if (path.StartsWith("api-addinppt/component/permission/"))
            {
                var permission = Material(id)?["permission"] as JArray;
                return new JObject { ["hasPerm"] = user != null && permission != null && permission.Any(p => (string)p == (string)user["userId"]) };
            }
            if (path.StartsWith("api-addinppt/component/download/"))
            {
                var material = Material(id);
                if (material == null)
                {
                    return null;
                }
                material["downloads"] = (int)material["downloads"] + 1;
                return new JObject { ["msg"] = "ok", ["downloads"] = material["downloads"] };
            }
            switch (path)
            {
                case "api-addinppt/user/setting":
                    return user?["settings"] ?? new JObject();
                case "api-addinppt/operation/activity/list":
                    return new JObject { ["result"] = new JArray(Data["activity"]) };
                case "component":
                    var words = Regex.Split(request.QueryString["q"] ?? string.Empty, @"[\W_]+").Where(w => w.Length > 0);
                    return new JObject { ["seg_result"] = string.Join(" ", words) };
                case "api-addinppt/log/login/info":
                case "api-addinppt/log/device":
                case "api-addinppt/log/upload":
                    return new JObject { ["msg"] = "ok" };
            }
            return null;
        }

        private JToken Material(string id)
        {
            return Data["materials"].FirstOrDefault(m => (string)m["id"] == id);
        }

        /// <summary>
        /// The user without its password and settings, its avatar as an address of this server.
        /// </summary>
        private JToken PublicUser(JToken user)
        {
            if (user == null)
            {
                return JValue.CreateNull();
            }
            var copy = (JObject)user.DeepClone();
            copy.Remove("password");
            copy.Remove("settings");
            copy["headImg"] = BaseUrl + "oss/" + copy["headImg"];
            return copy;
        }
    }
}
