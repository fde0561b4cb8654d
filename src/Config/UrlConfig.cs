/*
 * Builds the add-in's API, suggestion-service and web-page addresses once, when the class is first
 * used, from two configuration values. The "environment" setting picks a domain label, getHost
 * turns a label into a host root, and the public fields add fixed paths to those roots. Static
 * initializers run in declaration order, so the base addresses come before the fields built on
 * them.
 */
using log4net;
using System;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Config
{
    /// <summary>
    /// Every value is computed during type initialization, so a setting changed after first use
    /// does not alter these public, writable fields.
    /// </summary>
    public static class UrlConfig
    {
        /// <summary>
        /// Returns "dev" or "test" only when the "environment" setting equals that string exactly.
        /// A missing setting, any other value, or a non-string object falls back to "prod".
        /// </summary>
        private static String getDomain()
        {
            String defaultConfig = "prod";
            object environment = ConfigUtil.GetConfigValue("environment");
            if (environment == null)
            {
                return defaultConfig;
            }

            if ("dev".Equals(environment) || "test".Equals(environment))
            {
                return environment.ToString();
            }

            return defaultConfig;
        }


        /// <summary>
        /// Follows the same choice as getDomain for the website host. The default is "www", and
        /// "test" becomes "test-www".
        /// </summary>
        private static String getWebsiteDomain()
        {
            String defaultConfig = "www";
            object environment = ConfigUtil.GetConfigValue("environment");
            if (environment == null)
            {
                return defaultConfig;
            }

            if ("dev".Equals(environment) || "test".Equals(environment))
            {
                return environment.ToString() + "-www";
            }

            return defaultConfig;
        }

        /// <summary>
        /// The address of a host. With the "server" setting, every host is a folder of that server.
        /// </summary>
        private static String getHost(String name)
        {
            object server = ConfigUtil.GetConfigValue("server");
            return server == null ? "https://" + name + ".edu-portal.example/" : server + name + "/";
        }

        //api base
        public static string BaseUrl = getHost(getDomain()) + "api-addinppt/";
        /// <summary>
        /// HHBaseUrl shares BaseUrl's host and differs only in path. A field built from these but
        /// declared above them would concatenate null and keep just its path.
        /// </summary>
        public static string HHBaseUrl = getHost(getDomain()) + "api-hh/";

        //建议 base
        public static string SuggestionBaseUrl = getHost("api-suggestion-" + getDomain());

        //检查权限接口
        public static string CheckComponentPermissionUrl = BaseUrl + "component/permission/{id}";
        //前端获取
        public static string UserOSSUrl = BaseUrl + "auth/user/storage/credential";
        //获取下载地址
        public static string ComponentDownloadUrl = BaseUrl + "component/download/{componentId}";
        //版本升级检测
        public static string CheckUpdateUrl = BaseUrl + "version/check";
        //用户登录相关日志收集
        public static string LoginInfoUrl = BaseUrl + "log/login/info";
        //客户端日志收集
        public static string DeviceUrl = BaseUrl + "log/device";
        //统一日志收集
        public static string LogUrl = BaseUrl + "log/upload";

        //登录接口
        public static string LoginUrl = BaseUrl + "auth/account/login";
        //登录信息获取
        public static string LoginByIdUrl = BaseUrl + "auth/info/{userId}";

        //登录接口 第三方登录
        public static string thirdPartyLoginUrl = HHBaseUrl + "v1/user/upsert";

        //活动
        public static string OptActivityUrl = BaseUrl + "operation/activity/list";

        //smart suggestion
        public static string ComponentSegUrl = SuggestionBaseUrl+"component";

        //用户设置
        public static string UserSettingUrl = BaseUrl + "user/setting";

        //网站
        public static string WebsiteUrl = getHost(getWebsiteDomain());

        //用户信息访问地址
        public static string UserInfoUrl = WebsiteUrl + "user/portrait";

        //忘记密码访问地址 输入手机号获取验证码 完成忘记密码操作 以及完成注册流程
        public static string ForgetPasswordUrl = WebsiteUrl + "user/change/password";

        //注册页面
        public static string RegisterUrl = WebsiteUrl + "auth/register";

        //用户充值页面
        public static string RechargeUrl = WebsiteUrl + "user/account";

        //静态子网站URL
        public static string BaseHtmlUrl = getHost(getDomain()) + "ppt/";

        //登录网站
        public static string LoginWebUrl = BaseHtmlUrl + "login/login.html";

        //插件更新网站
        public static string UpdateUrl = BaseHtmlUrl + "update/update.html";
        //反馈网站
        public static string FeedbackUrl = BaseHtmlUrl + "feedback/feedback.html";

        //购买网站
        public static string BuyUrl = BaseHtmlUrl + "buy/buy.html";

        //组件库网站
        public static string ComponentLibWebUrl = BaseHtmlUrl + "component/component.html";
        //组件收藏网站
        public static string ComponentCollectionWebUrl = BaseHtmlUrl + "component/collection.html";
        //组件本地库
        public static string ComponentDownloadWebUrl = BaseHtmlUrl + "component/downloaded.html";

        //组件建议
        public static string ComponentSuggestWebUrl = BaseHtmlUrl + "component/suggest.html";
        //用户收藏设置
        public static string UserFavoriteSettingUrl = BaseHtmlUrl + "favorite/favorite.html";


    }
}
