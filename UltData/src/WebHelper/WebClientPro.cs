using System;
using System.IO;
using System.Net;

namespace UltData.WebHelper
{
    /// <summary>
    /// WebClient with a request timeout in milliseconds and a download that retries.
    /// </summary>
    public class WebClientPro : WebClient
    {
        private readonly long _timeout;

        public WebClientPro(long timeout)
        {
            _timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            request.Timeout = (int)Math.Min(int.MaxValue, Math.Max(1, _timeout));
            return request;
        }

        /// <summary>
        /// Downloads url to path, trying up to tryCount times; a failed try leaves no partial
        /// file.
        /// </summary>
        public bool Download(string url, string path, int tryCount)
        {
            for (int i = 0; i < tryCount; i++)
            {
                try
                {
                    DownloadFile(url, path);
                    return true;
                }
                catch (Exception)
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
            }
            return false;
        }
    }
}
