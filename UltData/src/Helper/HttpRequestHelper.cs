/*
 * Implements IHttpRequestBase by passing GET and POST calls straight to LibcurlHelper, including
 * both timeouts, which default to 60000. Any exception gives a null response, so callers must
 * check for null.
 */
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Security;
using LibcurlCLR;
using TS.Base;

namespace UltData.Helper
{
    public class HttpRequestHelper : IHttpRequestBase
    {
        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets the empty catch also take corrupted-state
        /// exceptions, such as access violations raised in native code, which a catch block would
        /// otherwise not see.
        /// </summary>
        [HandleProcessCorruptedStateExceptions, SecurityCritical, SuppressUnmanagedCodeSecurity]
        public HttpResponseInfo Get(string url, Dictionary<string, string> requestHeaders, uint connectTimeout = 60000, uint requestTimeout = 60000)
        {
            try
            {
                return LibcurlHelper.Get(url, requestHeaders, connectTimeout, requestTimeout);
            }
            catch { }
            return null;
        }

        [HandleProcessCorruptedStateExceptions, SecurityCritical, SuppressUnmanagedCodeSecurity]
        public HttpResponseInfo Post(string url, string postData, Dictionary<string, string> requestHeaders, uint connectTimeout = 60000, uint requestTimeout = 60000)
        {
            try
            {
                return LibcurlHelper.Post(url, postData, requestHeaders, connectTimeout, requestTimeout);
            }
            catch { }
            return null;
        }
    }
}
