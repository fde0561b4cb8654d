/*
 * Handles incoming NetMQ messages and sends each one to a handler. A message goes on only if its
 * first frame is empty; its last frame is then parsed as JSON, and "event_name" picks the handler.
 * Login messages either log the user out or log them in by id. Insert-result messages hide the
 * add-in's progress for the given id. One lazily created instance is shared through GetInstance.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NetMQ;
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.Http;
using Quasaren.Minedex.PPT.Helper.Logger;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Helper.MQ {
    class MQReceiver {
        private static MQReceiver mQReceiver;

        private MQReceiver() { }

        /// <summary>
        /// Creates the instance on the first call and returns that same one on every later call.
        /// </summary>
        public static MQReceiver GetInstance() {
            if (mQReceiver == null) {
                mQReceiver = new MQReceiver();
            }
            return mQReceiver;
        }

        public void ReceiveMessage(NetMQMessage message) {
            NetMQFrame frame = message.First;
            if (frame == null) {
                return;
            }
            // Messages whose first frame carries data are dropped, so only those starting with an
            // empty delimiter frame are processed.
            if (!frame.IsEmpty) {
                return;
            }
            NetMQFrame lastFrame = message.Last;
            if (lastFrame == null) {
                return;
            }
            OperateMsgFrame(lastFrame);
        }

        private void OperateMsgFrame(NetMQFrame frame) {
            Log.Debug(GetType(), string.Format("接收到消息，Message:{0}", frame.ConvertToString()));
            var responseContent = JsonConvert.DeserializeObject<Dictionary<string, object>>(frame.ConvertToString());
            if (responseContent == null) {
                return;
            }
            var eventName = responseContent["event_name"].ToString();
            if (eventName == null) {
                return;
            }
            Log.Debug(GetType(), string.Format("接收到消息，eventName:{0}", eventName));
            // Event names other than the two below reach the default branch and are ignored.
            switch (eventName) {
                case "login_msg":
                    OperateLoginMsg(responseContent);
                    Console.WriteLine("接收到登录退出消息");
                    break;
                case "minedex_insert_result":
                    OperateDownloadProgressMsg(responseContent);
                    break;
                default:
                    break;
            }
        }

        private void OperateLoginMsg(Dictionary<string, object> msgDict) {
            var eventBody = JsonConvert.DeserializeObject<MQDaiteLoginEventBody>(msgDict["event_body"].ToString());
            if (eventBody == null) {
                return;
            }
            var status = eventBody.status;
            // Status "0" logs out. Status "1" logs in only when no user is logged in yet, using
            // minedex_id or falling back to userid when it is empty.
            if ("0".Equals(status)) {
                UserLoginUtil.Logout(false);
            }
            else if ("1".Equals(status)) {
                if (UserInfoUtil.GetIsLogin()) {
                    return;
                }
                var minedexId = eventBody.minedex_id;
                var userId = eventBody.userid;
                if (string.IsNullOrEmpty(minedexId)) {
                    minedexId = userId;
                }
                var user = UserApi.LoginById(minedexId);
                if (user == null) {
                    return;
                }
                // The user returned by LoginById is saved as a JSON string.
                UserLoginUtil.SaveLoginData(JsonConvert.SerializeObject(user), false);
            }
        }

        private void OperateDownloadProgressMsg(Dictionary<string, object> msgDict) {
            var eventBody = JsonConvert.DeserializeObject<MQMinedexInsertResultEventBody>(msgDict["event_body"].ToString());
            if (eventBody == null) {
                return;
            }
            var id = eventBody.id;
            // A state of 0 leaves progress showing. A negative state is logged as an error and
            // then hidden, and a positive state is hidden without logging; for example, "-1" logs
            // the message and then hides progress for that id.
            short state = Convert.ToInt16(eventBody.state);
            if (state == 0) {
                return;
            }
            if (state < 0) {
                Log.Error(GetType(), string.Format("下载素材{0}出错,Msg:{1}", id, eventBody.msg));
            }
            global::Quasaren.Minedex.PPT.Addin.HideProgress(id);
        }
    }
}
