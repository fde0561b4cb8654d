/*
 * String keys for in-process messaging: event names, the publish and subscribe actions, and the
 * sort IDs and type values that ribbon messages carry.
 */
namespace Quasaren.Minedex.PPT.Constant
{
    public class MQEventNameConstant
    {
        //内部通讯
        public static string ClickRibbon = "click_ribbon";
        public static string NewWindow = "new_window";
        public static string AddInHelper = "addin_help";
        //传消息结果
        public static string LoginMsg = "login_msg";
        //传插入组件结果
        public static string MinedexInsertResult = "minedex_insert_result";
    }

    public class MQActionConstant
    {
        public static string Publish = "publish";
        public static string Subscribe = "subscribe";
    }

    /// <summary>
    /// SortIdNewWindow and MQEventNameConstant.NewWindow hold the same value "new_window", so a raw
    /// string comparison cannot tell which one was meant.
    /// </summary>
    class MQRibbonConstant
    {
        public static string SortIdResCenter = "click_res_center";
        public static string ResTypeMinedex = "minedex_res";

        public static string SortIdClickAbout = "click_about";
        public static string ResTypeUpdate = "update";

        public static string SortIdLogin = "click_login";

        public static string SortIdNewWindow = "new_window";

        public static string SortIdInsertComponent = "minedex_insert";

        public static string SortIdMinedexLogin = "minedex_login";
        public static string MinedexLoginType = "login";
        public static string MinedexLogoutType = "logout";
    }
}
