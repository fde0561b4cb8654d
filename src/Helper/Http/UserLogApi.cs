/*
 * Reports client and device information to the server. Two senders post the same snapshot from
 * GetUserLoginInfo to different endpoints, and a third posts a log URL together with a hardware
 * id. All three go through SetToken.SetUserToken, are started without awaiting, and log any
 * exception instead of throwing.
 */
using NetOffice.PowerPointApi.GlobalHelperModules;
using RestSharp;
using System;
using System.Reflection;
using Quasaren.Minedex.PPT.Config;
using Quasaren.Minedex.PPT.Constant;
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.Logger;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Helper.Http {
    class UserLogApi {
        public static void SetUserLoginInfo() {
            try {
                // The snapshot is gathered before the request is built, so a failing hardware or
                // system query skips the send and is only logged.
                var loginInfo = GetUserLoginInfo();
                RestClient client;
                RestRequest request;
                SetToken.SetUserToken(out client, out request, UrlConfig.LoginInfoUrl, Method.POST);
                request.AddJsonBody(loginInfo);
                // The method returns before the POST finishes, so errors raised after the request
                // starts are not seen by the catch.
                client.ExecutePostAsync(request);
            }
            catch (Exception error) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, error.Message);
            }
        }

        public static void SetLogs(string logUrl) {
            try {
                RestClient client;
                RestRequest request;
                SetToken.SetUserToken(out client, out request, UrlConfig.LogUrl, Method.POST);
                // The device value comes from HardwareInfo.GetCpuID and is sent as a plain
                // parameter next to the given log URL.
                request.AddParameter("device", HardwareInfo.GetCpuID());
                request.AddParameter("url", logUrl);
                client.ExecutePostAsync(request);
            }
            catch (Exception error) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, error.Message);
            }
        }

        public static void SetUserDevice() {
            try {
                // Sends the same payload as SetUserLoginInfo; only the target URL differs.
                var userDevice = GetUserLoginInfo();
                RestClient client;
                RestRequest request;
                SetToken.SetUserToken(out client, out request, UrlConfig.DeviceUrl, Method.POST);
                request.AddJsonBody(userDevice);
                client.ExecutePostAsync(request);
            }
           
            catch (Exception error) {
                Log.Error(MethodBase.GetCurrentMethod().DeclaringType, error.Message);
            }
           
        }

        /// <summary>
        /// 获取用户登陆信息
        /// </summary> 
        /// <returns></returns>
        private static UserDeviceInfo GetUserLoginInfo() {
            // Has no error handling of its own, so exceptions reach the caller's catch. clientType
            // is the enum member name: "office" when SystemInfoUtil.IsMSOffice is true, "wps"
            // otherwise.
            var userDevice = new UserDeviceInfo();
            if (SystemInfoUtil.IsMSOffice()) {
                userDevice.clientType = ConstantEnum.ClientType.office.ToString();
            }
            else {
                userDevice.clientType = ConstantEnum.ClientType.wps.ToString();
            }
            userDevice.clientVersion = GlobalModule.Version;
            userDevice.cpu = HardwareInfo.GetCPUName();
            userDevice.ram = HardwareInfo.GetPhysicalMemory();
            userDevice.vga = HardwareInfo.GetVideoPNPID();
            userDevice.diskSize = HardwareInfo.GetDiskSize();
            userDevice.ieVersion = SystemInfoUtil.GetIEVersion();
            userDevice.systemVersion = SystemInfoUtil.GetSystemVersion().ToString();
            userDevice.addinpptVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return userDevice;
        }
    }
}
