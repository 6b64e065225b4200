// Stand-in for the maker's libcurl wrapper (outside code): plain HTTP GET and POST, made here with
// the .NET HTTP client to the address given.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace LibcurlCLR
{
    public class HttpResponseInfo
    {
        public HttpStatusCode Status { get; set; }
        public string Content { get; set; }
    }

    /// <summary>The program's HTTP client, which the program falls back on when its own request fails.</summary>
    public interface IHttpRequestBase
    {
        HttpResponseInfo Get(string url, Dictionary<string, string> requestHeaders, uint connectTimeout = 60000, uint requestTimeout = 60000);
    }

    public static class LibcurlHelper
    {
        public static HttpResponseInfo Get(string url, Dictionary<string, string> requestHeaders, uint connectTimeout, uint requestTimeout)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, url), requestHeaders, requestTimeout);
        }

        /// <summary>Posts <paramref name="postData"/> as UTF-8 text.</summary>
        public static HttpResponseInfo Post(string url, string postData, Dictionary<string, string> requestHeaders, uint connectTimeout, uint requestTimeout)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(postData ?? string.Empty, Encoding.UTF8) }, requestHeaders, requestTimeout);
        }

        private static HttpResponseInfo Send(HttpRequestMessage request, Dictionary<string, string> headers, uint timeout)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeout) })
            using (request)
            {
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    return new HttpResponseInfo { Status = response.StatusCode, Content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult() };
                }
            }
        }
    }
}
