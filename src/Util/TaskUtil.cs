using System;

namespace Quasaren.Minedex.PPT.Util
{
    class TaskUtil
    {
        public static string GetFileName(string filePath)
        {
            return System.IO.Path.GetFileName(filePath);
        }

        public static string GetFilePath(string fileUrl)
        {
            var uri = new Uri(fileUrl);
            // Strips the leading slash so the result is the object path relative to the bucket,
            // unescaped as the object's name is.
            return Uri.UnescapeDataString(uri.AbsolutePath.Substring(1));
        }

        public static string GetOssBucket(string fileUrl)
        {
            return fileUrl.Substring(fileUrl.IndexOf("//") + 2, fileUrl.IndexOf(".") - fileUrl.IndexOf("//") - 2);
        }

        public static string GetMd5(string fileName)
        {
            // Drops the last extension only, "ab12.tar.gz" gives "ab12.tar"; throws when the name
            // has no dot.
            return fileName.Substring(0, fileName.LastIndexOf('.'));
        }
    }
}
