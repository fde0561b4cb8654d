/*
 * Wraps three component-related HTTP calls. Each one gets its client and request from
 * SetToken.SetUserToken for its URL and verb, then adds its own parameters. Every failure is
 * logged under this class and turned into a fallback instead of an exception: null, nothing, or an
 * empty string.
 */
using RestSharp;
using Quasaren.Minedex.PPT.Config;
using Quasaren.Minedex.PPT.Entity;
using System.Collections.Generic;
using Quasaren.Minedex.PPT.Helper.Logger;
using System;
using System.Threading;

namespace Quasaren.Minedex.PPT.Helper.Http {
    public class ComponentApi {
        /// <summary>
        /// 校验是否具有当前素材所在组权限
        /// </summary>
        /// <param name="id">素材Id</param>
        /// <returns></returns>
        public static bool? CheckComponentPermission(string id) {
            try {
                RestClient client;
                RestRequest request;
                SetToken.SetUserToken(out client, out request, UrlConfig.CheckComponentPermissionUrl, Method.GET);
                // Fills the {id} placeholder in the permission URL template.
                request.AddUrlSegment("id", id);
                var response = client.Get<ResponseMessage<bool>>(request);
                return response.Data.HasPerm;
            }
            catch (Exception error) {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, error.Message);
            }
            return null;
        }

        /// <summary>
        /// 下载素材-统计
        /// </summary>
        /// <param name="id">素材Id</param>
        public static void DownloadComponent(string id) {
            try {
                RestClient client;
                RestRequest request;
                SetToken.SetUserToken(out client, out request, UrlConfig.ComponentDownloadUrl, Method.POST);
                request.AddUrlSegment("componentId", id);
                // The returned task is not awaited, so the method returns at once. The catch only
                // sees errors raised while building or starting the request.
                client.ExecutePostAsync(request);
            }
            catch (Exception error) {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, error.Message);
            }
        }

        /// <summary>
        /// 文本分词
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="subject">学科(预留参数)</param>
        /// <returns></returns>
        public static string ComponentSegText(string text, string subject) {
            try {
                RestClient client;
                RestRequest request;
                SetToken.SetUserToken(out client, out request, UrlConfig.ComponentSegUrl, Method.GET);
                // The timeout is in milliseconds, so a reply slower than 2 seconds ends in the
                // empty-string result.
                request.Timeout = 2000;
                request.AddParameter("q", text);
                var response = client.Get<Dictionary<string, object>>(request);
                if (response.Data == null) {
                    return string.Empty;
                }
                else {
                    // A reply with no seg_result key throws KeyNotFoundException and ends in the
                    // catch as an empty string. A value that is not a string yields null through
                    // the as cast.
                    return response.Data["seg_result"] as string;
                }
            }
            catch (Exception error) {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, error.Message);
                return string.Empty;
            }
        }
    }
}
