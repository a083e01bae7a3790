/*
 * Posts a request body to a URL as form-urlencoded bytes and returns the whole response as one
 * string. The timeout comes from the TalbelorTimeOut app setting when it is present. The request
 * stream, reader and response are closed in the finally block whether or not the call succeeds,
 * and any exception reaches the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Configuration;

namespace CommerceFulfillment.Service.Talbelor
{
    public class TalbelorWebRequest : IWebRequest
    {


        public string SendRequest(string url, string requestBody)
        {
            HttpWebRequest httpWebRequest = null;
            Stream newStream = null;
            String strResponse = string.Empty;
            WebResponse webResponse = null;
            StreamReader Reader = null;

            try
            {
                int timeout=30000;
                // The default timeout is 30000 ms (30 seconds). A non-numeric TalbelorTimeOut
                // setting makes Convert throw before any request is sent.
                if(ConfigurationManager.AppSettings["TalbelorTimeOut"]!=null)
                  timeout = Convert.ToInt32(ConfigurationManager.AppSettings["TalbelorTimeOut"]); 

                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                // ASCII encoding turns any character outside ASCII into a question mark, so the
                // body must already be ASCII, for example URL-encoded.
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] data = encoding.GetBytes(requestBody);
                //Increase Time for IIS to complete request
                httpWebRequest.Timeout = timeout;
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest.ContentLength = data.Length;
                newStream = httpWebRequest.GetRequestStream();
                newStream.Write(data, 0, data.Length);
                // GetResponse throws a WebException for an error status or a timeout, and nothing
                // here catches it.
                webResponse = httpWebRequest.GetResponse();
                Reader = new StreamReader(webResponse.GetResponseStream());
                strResponse = Reader.ReadToEnd();
            }
            finally
            {
                if (newStream != null)
                    newStream.Close();
                if (Reader != null)
                    Reader.Close();
                if (webResponse != null)
                    webResponse.Close();
            }
            return strResponse;
        }

    }
}
