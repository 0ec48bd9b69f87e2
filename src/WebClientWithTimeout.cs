/*
 * A WebClient that applies Timeout, in milliseconds and 60000 by default, to each request it
 * creates.
 */
using System;
using System.Net;

namespace Instalador
{
    public class WebClientWithTimeout : WebClient
    {
        public int Timeout = 60000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = Timeout;
            return request;
        }
    }
}
