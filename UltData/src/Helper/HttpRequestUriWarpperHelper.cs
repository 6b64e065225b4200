/*
 * Fetches a URL as a string with HttpClient. If that throws, it retries once through an optional
 * IHttpRequestBase, such as the libcurl-based HttpRequestHelper. The result is the body, or an
 * empty string when both attempts fail or no fallback was given.
 */
using log4net;
using System;
using System.Net;
using System.Net.Http;
using LibcurlCLR;
using TS.Base;

namespace UltData.Helper
{
    public static class HttpRequestUriWarpperHelper
    {
        public static string Get(string url, IHttpRequestBase httpRequest = null)
        {
            var content = string.Empty;
            var isException = false;
            try
            {
                using (HttpClient http = new HttpClient())
                {
                    // The call blocks on .Result. A failed task surfaces here as an
                    // AggregateException, which the catch below also takes.
                    var response = http.GetAsync(url).Result;
                    // A non-2xx status throws too, so the fallback runs on HTTP errors as well as
                    // on connection failures.
                    response.EnsureSuccessStatusCode();
                    content = response.Content.ReadAsStringAsync().Result;
                    LogManager.GetLogger("HttpRequestUriWarpperHelper").Info($"over ReadAsStringAsync, StatusCode : {response.StatusCode}");
                    
                }
            }
            catch (Exception)
            {
                //现象：winrt版本在windows7未更新补丁的环境下，Http请求后抛出TaskCanceledException异常。
                //原因：未打补丁的环境下，Http的System.Dll相关类库不能支持TLS1.2。
                //解决：替换成libcurl请求https
                isException = true;
            }

            // The fallback is sent with null headers. Without an httpRequest, any failure returns
            // an empty string.
            if (isException && httpRequest != null)
            {
                //当HttpClient请求异常时，使用IHttpRequestBase的实现进行请求
                var response = httpRequest.Get(url, null);
                // A null response or a status other than OK leaves content empty.
                if (response?.Status == System.Net.HttpStatusCode.OK)
                {
                    content = response?.Content;
                }
		LogManager.GetLogger("HttpRequestUriWarpperHelper").Info($"over IHttpRequestBase, StatusCode : {response?.Status}");
            }

            return content;
        }
    }
}
