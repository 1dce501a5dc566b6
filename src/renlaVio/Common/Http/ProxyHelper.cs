/*
 * Posts a string to a URL through the system's configured proxy and reports only whether the
 * exchange completed.
 */
using System;
using System.Net;

namespace renlaVio.Common.Http
{
    public class ProxyHelper
    {
        public static readonly ProxyHelper Instance = new ProxyHelper();

        /// <summary>
        /// Returns true only when the upload finishes without an exception. With a null or empty
        /// url or null data no request is made, on any failure response stays empty, and empty data
        /// is accepted.
        /// </summary>
        public bool SendRequest(string url, string data, out string response)
        {
            ReturnStatus status = ReturnStatus.ETKOPROXYDLL_ERROR_BAD_INPUT;
            response = string.Empty;
            if (!string.IsNullOrEmpty(url) && data != null)
            {
                try
                {
                    IWebProxy proxy = WebRequest.GetSystemWebProxy();
                    // The proxy authenticates with the current user's default credentials.
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                    using (WebClient client = new WebClient { Proxy = proxy })
                    {
                        response = client.UploadString(url, data);
                    }
                    status = ReturnStatus.ETKOPROXYDLL_SUCCESS;
                }
                catch (Exception)
                {
                    status = ReturnStatus.ETKOPROXYDLL_ERROR_EXCEPTION;
                }
            }
            return status == ReturnStatus.ETKOPROXYDLL_SUCCESS;
        }
    }
}
