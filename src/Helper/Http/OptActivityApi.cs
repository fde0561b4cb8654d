/*
 * Fetches an activity record over HTTP with the user token header. It takes the first entry of the
 * response's "result" list and converts it to OptActivity. It returns null when the body is
 * missing, the list is empty, or an exception is caught and logged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;
using Quasaren.Minedex.PPT.Config;
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.Logger;

namespace Quasaren.Minedex.PPT.Helper.Http {
    class OptActivityApi {
        public static OptActivity GetActivity() {
            try {
                RestClient client;
                RestRequest request;
                SetToken.SetUserToken(out client, out request, UrlConfig.OptActivityUrl, Method.GET);
                var response = client.Get<Dictionary<string, object>>(request);
                if (response.Data == null) {
                    return null;
                }
                // The "as" cast gives null when "result" is not a List<object>, which is then
                // handled like an empty list.
                var resultInfos = response.Data["result"] as List<object>;
                if (resultInfos == null || resultInfos.Count == 0) {
                    return null;
                }
                else {
                    // Serializing the loosely typed entry and reading it back maps it onto
                    // OptActivity's fields; entries after the first are ignored.
                    return JsonConvert.DeserializeObject<OptActivity>(JsonConvert.SerializeObject(resultInfos[0]));
                }
            }
            catch (Exception error) {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, error.Message);
            }
            return null;
        }
    }
}
