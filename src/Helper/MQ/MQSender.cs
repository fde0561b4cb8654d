/*
 * Talks to a local message service over a NetMQ DealerSocket. Callers on any thread turn requests
 * into JSON strings and put them in a queue. A NetMQPoller on its own thread takes the strings off
 * the queue and sends them, and also reads replies and hands them to MQReceiver. The single
 * instance creates the socket and starts the poller in its constructor, so the first GetInstance
 * call sets up the connection. Most messages serialize an event body to JSON, store it in an
 * MQPublishMessage, and serialize that again, so event_body travels as a string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using NetMQ;
using NetMQ.Sockets;
using Quasaren.Minedex.PPT.Config;
using Quasaren.Minedex.PPT.Constant;
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.Logger;

namespace Quasaren.Minedex.PPT.Helper.MQ {
    class MQSender {
        private static MQSender mQSender;
        private DealerSocket clientSocket;
        // Messages wait here and are sent on the poller's thread, the only one that uses the socket.
        private NetMQQueue<string> sendQueue = new NetMQQueue<string>();

        private string clientId;

        private MQSender() {
            var poller = new NetMQPoller();
            // Endpoint on this machine at port 58585; every message and reply goes through this
            // one socket.
            clientSocket = new DealerSocket("tcp://localhost:58585");
            // The identity is the process id in hex, an underscore, and one random digit from 0 to
            // 9. For example, process 4660 drawing 7 gives "1234_7".
            clientId = Process.GetCurrentProcess().Id.ToString("X") + "_" + new Random().Next(0, 10).ToString("X");
            clientSocket.Options.Identity = Encoding.Default.GetBytes(clientId);
            clientSocket.ReceiveReady += Client_ReceiveReady;
            // Runs on the poller thread once Enqueue wakes it. Each send writes an empty frame
            // before the JSON payload, so every message carries an empty delimiter ahead of its
            // content.
            sendQueue.ReceiveReady += (sender, e) => clientSocket.SendMoreFrameEmpty().SendFrame(e.Queue.Dequeue());
            poller.Add(clientSocket);
            poller.Add(sendQueue);
            // RunAsync starts the poller on a background thread and returns. From here on, the
            // socket is used from that thread.
            poller.RunAsync();
        }

        /// <summary>
        /// The first call creates the sender, which opens the socket and starts the poller; later
        /// calls return that same instance.
        /// </summary>
        public static MQSender GetInstance() {
            if (mQSender == null) {
                mQSender = new MQSender();
            }
            return mQSender;
        }

        /// <summary> 
        /// 发送打开Huohua素材收藏界面请求 
        /// </summary> 
        public void OpenMinedexStore() {
            MQPublishMessage publishMessage = new MQPublishMessage(MQActionConstant.Publish, MQEventNameConstant.ClickRibbon, clientId);
            publishMessage.event_body = JsonConvert.SerializeObject(new MQRibbonEventBody(MQRibbonConstant.SortIdResCenter, MQRibbonConstant.ResTypeMinedex));
            SendMessage(JsonConvert.SerializeObject(publishMessage));
        }

        private void ActivateClient() {
            var messageDic = new Dictionary<string, object>();
            messageDic.Add("action", "activate");
            messageDic.Add("client_id", clientId);
            SendMessage(JsonConvert.SerializeObject(messageDic));
        }

        public void RegisterClient() {
            var messageDic = new Dictionary<string, object>();
            messageDic.Add("action", "register");
            messageDic.Add("chained", false);
            messageDic.Add("client_id", clientId);
            messageDic.Add("target_pid", "0000");
            SendMessage(JsonConvert.SerializeObject(messageDic));
        }
      
        /// <summary>
        /// 发送打开表单请求
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="title">标题</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <param name="header">是否显示头部</param>
        /// <param name="titleBarColor">头部颜色</param>
        /// <param name="windowIndex">在第几个窗口打开</param>
        /// <param name="noMask">是否显示蒙版层</param>
        public void OpenCommonForm(string url, string title, int width = 400, int height = 300, string x = "", string y = "", int header = 1, string titleBarColor = "FF00CAAF", int windowIndex = 0, int noMask = 0) {
            MQPublishMessage publishMessage = new MQPublishMessage(MQActionConstant.Publish, MQEventNameConstant.NewWindow, clientId);
            // Numeric options are sent as strings, such as "1" for the default header. x and y
            // stay empty strings unless given, and the title bar colour is passed through
            // unchanged.
            var eventBodyMessage = new MQNewWindowEventBody(url, title, width, height) {
                window_x = x,
                window_y = y,
                show_header = header.ToString(),
                title_bar_color = titleBarColor,
                window_insert_after = windowIndex.ToString(),
                no_mask = noMask.ToString()
            };
            publishMessage.event_body = JsonConvert.SerializeObject(eventBodyMessage);
            SendMessage(JsonConvert.SerializeObject(publishMessage));
        }

        /// <summary>
        /// 发送登录消息
        /// </summary>
        public void SendLoginMessage(string account, string password, string minedexId) {
            MQPublishMessage publishMessage = new MQPublishMessage(MQActionConstant.Publish, MQEventNameConstant.AddInHelper, clientId);
            var loginEventMessageBody = new MQLoginEventBody(MQRibbonConstant.SortIdMinedexLogin,
                MQRibbonConstant.MinedexLoginType, account, password, "", minedexId);
            publishMessage.event_body = JsonConvert.SerializeObject(loginEventMessageBody);
            SendMessage(JsonConvert.SerializeObject(publishMessage));
        }
        /// <summary>
        /// 发送推出登录消息
        /// </summary>
        public void SendLogoutMessage(string account) {
            MQPublishMessage publishMessage = new MQPublishMessage(MQActionConstant.Publish, MQEventNameConstant.AddInHelper, clientId);
            var logoutEventMessageBody = new MQLoginEventBody(MQRibbonConstant.SortIdMinedexLogin,
                MQRibbonConstant.MinedexLogoutType, account, "", "", "");
            publishMessage.event_body = JsonConvert.SerializeObject(logoutEventMessageBody);
            SendMessage(JsonConvert.SerializeObject(publishMessage));
        }

        public void OpenUpdateForm()
        {
            MQPublishMessage publishMessage = new MQPublishMessage(MQActionConstant.Publish, MQEventNameConstant.ClickRibbon, clientId);
            publishMessage.event_body = JsonConvert.SerializeObject(new MQRibbonEventBody(MQRibbonConstant.SortIdClickAbout, MQRibbonConstant.ResTypeUpdate));
            SendMessage(JsonConvert.SerializeObject(publishMessage));
        }
    
        /// <summary>
        /// 下载控件保存到本地并向应用层发送插入请求
        /// </summary>
        /// <param name="component">要插入的素材</param>
        public void DownloadComponent(Component component) {
            MQPublishMessage publishMessage = new MQPublishMessage(MQActionConstant.Publish, MQEventNameConstant.AddInHelper, clientId);
            Dictionary<string, object> dataDictionary = new Dictionary<string, object>();
            // The component ends up nested three levels deep as JSON inside strings: first in
            // data, then in event_body, then in the final message.
            dataDictionary.Add("component", component);
            var eventBodyMessage = new MQRibbonEventBody(MQRibbonConstant.SortIdInsertComponent, "");
            eventBodyMessage.data = JsonConvert.SerializeObject(dataDictionary);
            publishMessage.event_body = JsonConvert.SerializeObject(eventBodyMessage);
            SendMessage(JsonConvert.SerializeObject(publishMessage));
        }

        /// <summary>
        /// 发送订阅消息
        /// </summary>
        public void SendSubscribeMessage() {
            // Queues two subscriptions in order, LoginMsg first and MinedexInsertResult second.
            // The queue keeps that order when sending.
            SendMessage(JsonConvert.SerializeObject(new MQSubscribeMessage(MQEventNameConstant.LoginMsg, clientId)));

            SendMessage(JsonConvert.SerializeObject(new MQSubscribeMessage(MQEventNameConstant.MinedexInsertResult, clientId)));
        }

        /// <summary>
        /// Enqueue is the only step done on the caller's thread. The socket send happens later on
        /// the poller thread, so callers never use the socket themselves.
        /// </summary>
        private void SendMessage(string message) {
            Console.WriteLine("send message:{0}", message);
            sendQueue.Enqueue(message);
        }

        void Client_ReceiveReady(object sender, NetMQSocketEventArgs e) {
            // Runs on the poller thread and reads every frame of the message at once. Messages
            // with no frames are not passed on.
            NetMQMessage message = e.Socket.ReceiveMultipartMessage();
            if (message.FrameCount > 0) {
                MQReceiver.GetInstance().ReceiveMessage(message);
            }
        }
    }
}
