/*
 * A WebClient subclass that adjusts each HTTP request it creates: a ten-second timeout, the system
 * default proxy and automatic redirects.
 */
using System;
using System.Net;

namespace as_bootstrapper.Ui
{
    class HttpWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(uri);
            // A null request from the base class is passed through unchanged.
            if (request == null)
            {
               return null;
            }

            // The timeout is in milliseconds, so 10000 is ten seconds.
            request.Timeout = 10000;
            request.Proxy = WebRequest.DefaultWebProxy;
            request.AllowAutoRedirect = true;
            return request;
        }
    }
}
