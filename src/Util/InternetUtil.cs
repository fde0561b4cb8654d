using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Quasaren.Minedex.PPT.Config;

namespace Quasaren.Minedex.PPT.Util
{
    public static class InternetUtil
    {
        /// <summary>
        /// True when the network is up and the API's host answers a TCP connect within 2 s.
        /// </summary>
        public static bool CheckNetworkStatus()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            var uri = new Uri(UrlConfig.BaseUrl);
            try
            {
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(2000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
