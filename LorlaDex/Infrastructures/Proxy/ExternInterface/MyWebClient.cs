namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using LorlaDex.Entities.Utility;
    using System;
    using System.Net;

    /// <summary>
    /// A WebClient whose requests time out after TimeOut milliseconds, which defaults to 3000.
    /// </summary>
    public class MyWebClient : WebClient
    {
        private int _timeout;

        /// <summary>
        /// 超时时间（毫秒）
        /// </summary>
        public int TimeOut
        {
            get
            {
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }

        public MyWebClient()
        {
            _timeout = 3000;
        }

        public MyWebClient(int timeout)
        {
            _timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = null;
            try
            {
                request = base.GetWebRequest(address);
                // Applied to each request the client creates, so a TimeOut change affects later
                // calls.
                request.Timeout = _timeout;
            }
            catch (Exception ex)
            {
                // If creating the request or setting its timeout throws, the exception is logged
                // and the possibly null request is returned.
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            return request;
        }
    }
}
