using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;

namespace Quasaren.Minedex.PPT.Util
{
    public static class CommonUtil
    {
        /// <summary>
        /// Backslashes become slashes, so the path travels the same way from every host.
        /// </summary>
        public static string ConvertFilePath(string filePath)
        {
            return filePath?.Replace('\\', '/');
        }

        public static string GetAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static string GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        }

        public static Image UrlToImage(string url)
        {
            using (var client = new WebClient())
            {
                return Image.FromStream(new MemoryStream(client.DownloadData(url)));
            }
        }
    }
}
