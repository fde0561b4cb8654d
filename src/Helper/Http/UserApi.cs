/*
 * Client calls for the user account: fetching the avatar image, three ways to log in, and reading
 * the user's setting from the server. The three login calls build a bare RestClient themselves,
 * while GetUserSetting goes through SetToken.SetUserToken like the component calls. Every method
 * catches all exceptions, logs them against this class and returns null, so callers must treat
 * null as failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Newtonsoft.Json;
using RestSharp;
using Quasaren.Minedex.PPT.Config;
using Quasaren.Minedex.PPT.Constant;
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.Logger;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Helper.Http {
    public class UserApi {

        /// <summary>
        /// 获取用户头像
        /// </summary>
        /// <returns></returns>
        public static Image GetUserHeadImage() {
            try {
                // Appends the CommonConstant.OSSImageCircle suffix to the stored HeadImg URL
                // before downloading. Missing user info or a failed download throws and ends as
                // null.
                return CommonUtil.UrlToImage(UserInfoUtil.GetUserInfo().HeadImg + CommonConstant.OSSImageCircle);
            }
            catch (Exception e) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, "网络错误  " + e);
            }
            return null;
        }

        /// <summary>
        /// 用户登陆
        /// </summary>
        public static User Login(string account, string password) {
            try {
                var client = new RestClient();
                var request = new RestRequest(UrlConfig.LoginUrl, Method.POST);
                // Account and password are added as request parameters, which RestSharp sends in
                // the form body of a POST.
                request.AddParameter("account", account);
                request.AddParameter("password", password);
                var response = client.Post<ResponseMessage<User>>(request);
                // If the reply cannot be deserialized, Data is null, this dereference throws into
                // the catch, and the method returns null.
                return response.Data.UserInfo;
            }
            catch (Exception error) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, error.Message);
                return null;
            }
        }

        /// <summary>
        /// 第三方登陆
        /// </summary>
        /// <returns></returns>
        public static User ThirdPartyLogin(string userInfo, string appkey) {
            try {
                var client = new RestClient();
                var request = new RestRequest(UrlConfig.thirdPartyLoginUrl, Method.POST);
                // Builds a JSON body of three string fields: userInfo, appKey, and a timestamp
                // taken from CommonUtil.GetTimeStamp at call time.
                Dictionary<string, string> jsonObj = new Dictionary<string, string>();
                jsonObj.Add("userInfo", userInfo);
                jsonObj.Add("appKey", appkey);
                jsonObj.Add("timestamp", CommonUtil.GetTimeStamp());
                request.AddJsonBody(jsonObj);
                var response = client.Post<ResponseMessage<User>>(request);
                
                return response.Data.UserInfo;
            }
            catch (Exception error) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, error.Message);
                return null;
            }
        }

        /// <summary>
        /// 根据用户ID登陆
        /// </summary>
        /// <returns></returns>
        public static User LoginById(string userId) {
            try {
                var client = new RestClient();
                var request = new RestRequest(UrlConfig.LoginByIdUrl, Method.GET);
                // Fills the {userId} placeholder of LoginByIdUrl.
                request.AddUrlSegment("userId", userId);
                var response = client.Post<ResponseMessage<User>>(request);
                return response.Data.UserInfo;
            }
            catch (Exception error) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, error.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取用户设置请求
        /// </summary>
        /// <returns></returns>
        public static UserSetting GetUserSetting() {
            try {
                RestClient client;
                RestRequest request;
                SetToken.SetUserToken(out client, out request, UrlConfig.UserSettingUrl, Method.GET);
                var response = client.Get<Dictionary<string, object>>(request);
                // Round-trips the loosely typed dictionary through Json.NET so its keys map onto
                // UserSetting properties by name. Keys with no matching property are dropped, and
                // properties with no key keep their defaults.
                return JsonConvert.DeserializeObject<UserSetting>(JsonConvert.SerializeObject(response.Data));
            }
            catch (Exception error) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, error.Message);
                return null;
            }
        }
    }
}
