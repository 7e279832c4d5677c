/*
 * Builds a form body from a parameter dictionary, POSTs it with WebClient and passes the reply or
 * the error on through its own DownloadStringCompleted event. Each DownloadStringAsync call makes
 * a new WebClient, so calls on one instance can overlap.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace WindowsPhonePostClient
{
    public delegate void DownloadStringCompletedHandler(object sender, DownloadStringCompletedEventArgs e);

    /// <summary>
    /// POSTs its parameters form-encoded; WebClient raises the completion on the caller's thread
    /// where that thread has a dispatcher.
    /// </summary>
    public class PostClient
    {
        private readonly IDictionary<string, object> parameters;

        public event DownloadStringCompletedHandler DownloadStringCompleted;

        public PostClient(IDictionary<string, object> parameters)
        {
            this.parameters = parameters;
        }

        public void DownloadStringAsync(Uri address)
        {
            StringBuilder data = new StringBuilder();
            // Each key and value is percent-escaped and the pairs are joined with '&'; for example
            // {u: 1, s: "a b"} gives u=1&s=a%20b. Values go through Convert.ToString, so a null
            // value is sent as an empty string.
            foreach (KeyValuePair<string, object> param in parameters)
            {
                if (data.Length > 0)
                {
                    data.Append('&');
                }
                data.Append(Uri.EscapeDataString(param.Key)).Append('=').Append(Uri.EscapeDataString(Convert.ToString(param.Value)));
            }

            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            client.UploadStringCompleted += delegate(object sender, UploadStringCompletedEventArgs e)
            {
                if (DownloadStringCompleted != null)
                {
                    // Result is read only when Error is null, because WebClient's Result getter
                    // throws once the upload has failed; a handler gets either the reply text or
                    // the error.
                    DownloadStringCompleted(this, e.Error == null ? new DownloadStringCompletedEventArgs(e.Result) : new DownloadStringCompletedEventArgs(e.Error));
                }
            };
            client.UploadStringAsync(address, "POST", data.ToString());
        }
    }
}
