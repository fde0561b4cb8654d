using System;
using Microsoft.Win32;
using NetOffice.PowerPointApi.GlobalHelperModules;
using Quasaren.Minedex.PPT.Constant;

namespace Quasaren.Minedex.PPT.Util
{
    public static class SystemInfoUtil
    {
        /// <summary>
        /// True unless the host's name holds "WPS".
        /// </summary>
        public static bool IsMSOffice()
        {
            return !GlobalModule.Name.Contains(CommonConstant.WPS);
        }

        /// <summary>
        /// Empty when no Internet Explorer version is registered.
        /// </summary>
        public static string GetIEVersion()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
            {
                return (key?.GetValue("svcVersion") ?? key?.GetValue("Version") ?? string.Empty).ToString();
            }
        }

        public static Version GetSystemVersion()
        {
            return Environment.OSVersion.Version;
        }
    }
}
