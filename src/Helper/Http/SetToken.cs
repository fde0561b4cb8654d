/*
 * Creates a new client and request for the given URL and method, with the current user's token in
 * a "token" header.
 */
using RestSharp;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Helper.Http {
    class SetToken {
        public static void SetUserToken(out RestClient client, out RestRequest request, string url, Method method) {
            client = new RestClient();
            request = new RestRequest(url, method);
            request.AddHeader("token", UserInfoUtil.GetUserToken());
        }
    }
}
