/*
 * Carries a download's outcome: each constructor sets either the response text or the exception,
 * leaving the other null.
 */
using System;
using System.Net;

namespace WindowsPhonePostClient
{
    public class DownloadStringCompletedEventArgs : EventArgs
    {
        public string Result { get; private set; }
        public Exception Error { get; private set; }

        public DownloadStringCompletedEventArgs(string result) { Result = result; }
        public DownloadStringCompletedEventArgs(Exception ex) { Error = ex; }
    }
}
