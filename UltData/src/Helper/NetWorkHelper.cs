/*
 * Network checks. NetworkStatusChangedArgs carries an availability flag for events, and
 * NetworkPing sends one ICMP echo to a host.
 */
using System;
using System.Net.NetworkInformation;

namespace UltData.Helper
{
    public class NetworkStatusChangedArgs : EventArgs
    {
        bool isAvailable;

        public NetworkStatusChangedArgs(bool isAvailable)
        {
            this.isAvailable = isAvailable;
        }

        public bool IsAvailable => isAvailable;
    }
    public static class NetWorkHelper
    {
        /// <summary>
        /// 返回true即ping成功,否则为false
        /// </summary>
        /// <param name="url">URL or IP</param>
        public static bool NetworkPing(string url)
        {
            // Stays false when the reply status is anything but Success, or when Send throws, for
            // example on a host name that cannot be resolved.
            bool allow = false;

            Ping ping = new Ping();
            try
            {
                PingReply pingStatu = ping.Send(url);
                if (pingStatu.Status == IPStatus.Success)
                {
                    allow = true;
                }

            }
            catch
            {
            }
            return allow;
        }
    }
}
