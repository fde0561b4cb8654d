/*
 * Shared constants: component category keys, an OSS image suffix, the client marker, the protocol
 * prefix and component type names.
 */
namespace Quasaren.Minedex.PPT.Constant
{
    public class CommonConstant
    {
        public static int ToastTime = 2000;

        //组件收藏、组件库、组件下载记录专用的category
        public static string ComponentLib = "componentLib";
        public static string ComponentCollection = "collectionBox";
        public static string ComponentDownloadList = "offlineComponent";

        /// <summary>
        /// Appended to an OSS object URL, this query crops the image to a circle of radius 100 and
        /// returns it as PNG.
        /// </summary>
        public static string OSSImageCircle = "?x-oss-process=image/circle,r_100/format,png";

        public static string WPS = "WPS";

        /*向API传的附加参数标识 用以区分客户端PPT类型*/
        public static string ClientType = "addin_ppt";
        /*协议号*/
        public static string protocol = "https://";
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal to the assembly.
    /// </summary>
    static class ComponentType
    {
        public static string Image = "image";
        public static string Video = "video";
        public static string ThreeD = "3d";
        public static string Widget = "widget";
        public static string MolView = "mol";
        public static string Gallery = "gallery";
    }
}
