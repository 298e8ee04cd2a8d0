/*
 * Builds plain-text error reports from a failed request, its response and exception text, and
 * posts each one to the server's error-report endpoint. Every public Send overload and Send2
 * assemble labelled lines into one string and pass it to the private Send(string), which fires a
 * POST without waiting or retrying. The request senders in ClientServerManager call Send2 once a
 * request's retry counter has reached zero.
 */
using Assets.Scripts.Api;
using Proyecto26;
using System;
using UnityEngine;


namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// A static class that handles the error reporting
    /// </summary>
    public static class ErrorReporting
    {
        #region [API REQUEST CALLBACK METHODS]

        /// <summary>
        /// Callback for the error reporting
        /// </summary>
        /// <param name="response"></param>
        static void _responseCallback(ResponseHelper response)
        { }

        /// <summary>
        /// Error callback for the error reporting
        /// </summary>
        /// <param name="err"></param>
        static void _errorCallback(Exception err)
        {
            // A failure while posting a report is only logged, so reporting raises no error of its
            // own.
            Debug.Log("Exception=" + err);
        }
        #endregion

        /// <summary>
        /// Sends error Message
        /// </summary>
        /// <param name="currentRequest">The executed request class</param>
        /// <param name="response">The server response</param>
        /// <param name="exceptionMessage">The exception message</param>
        public static void Send(RequestHelper currentRequest,ResponseHelper response, string exceptionMessage)
        {
            // Error, send message to developers
            string detailedMessage = string.Empty;
            // Each line is a label, a value and a newline; a null Uri, Body or message
            // concatenates as an empty string, so the label still appears.
            detailedMessage += "URL: " + currentRequest.Uri + "\n";
            detailedMessage += "Resulting Exception: \n";
            detailedMessage += exceptionMessage + "\n"; 
            detailedMessage += "BODY: " + currentRequest.Body+ "\n";
            detailedMessage += "METHOD: " + currentRequest.Method + "\n\n";
            // Status and text lines are added only when a response exists, so a request that never
            // got a response still produces a report.
            if (response != null)
            {
                detailedMessage += "Output Status: " + response.StatusCode.ToString() + "\n";
                detailedMessage += "Output Text: " + response.Text + "\n";
            }
            Send(detailedMessage);
        }
        public static void Send(RequestHelper currentRequest, string response, string exceptionMessage)
        {
            // Error, send message to developers
            string detailedMessage = string.Empty;
            detailedMessage += "URL: " + currentRequest.Uri + "\n";
            detailedMessage += "Resulting Exception: \n";
            detailedMessage += exceptionMessage + "\n";
            detailedMessage += "BODY: " + currentRequest.Body + "\n";
            detailedMessage += "METHOD: " + currentRequest.Method + "\n\n";
            // Here the response is plain text, so only an Output Text line can be added, and a
            // null string drops it.
            if (response != null)
            {
                detailedMessage += "Output Text: " + response + "\n";
            }
            Send(detailedMessage);
        }
        /// <summary>
        /// Unlike the other overloads, the status code arrives as a number and Output Text is
        /// always written. ClientServerManager passes the transport error text in the response slot
        /// and the parse error as the exception message, so a 404 with no parse error reads
        /// Resulting Exception followed by an empty line, then Status Code: 404 and the error text.
        /// </summary>
        public static void Send2(RequestHelper currentRequest, long nStatusCode, string response, string exceptionMessage)
        {
            // Error, send message to developers
            string detailedMessage = string.Empty;
            detailedMessage += "URL: " + currentRequest.Uri + "\n";
            detailedMessage += "Resulting Exception: \n";
            detailedMessage += exceptionMessage + "\n";
            detailedMessage += "BODY: " + currentRequest.Body + "\n";
            detailedMessage += "METHOD: " + currentRequest.Method + "\n";
            detailedMessage += "Status Code: " + nStatusCode + "\n\n";
            detailedMessage += "Output Text: " + response + "\n";
            Send(detailedMessage);
        }

        /// <summary>
        /// For calls that have a URL but no RequestHelper, so no body or method lines are written.
        /// </summary>
        public static void Send(string url, ResponseHelper response, string exceptionMessage)
        {
            // Error, send message to developers
            string detailedMessage = string.Empty;
            detailedMessage += "URL: " + url + "\n";
            detailedMessage += "Resulting Exception: \n";
            detailedMessage += exceptionMessage + "\n";
            if (response != null)
            {
                detailedMessage += "Output Status: " + response.StatusCode.ToString() + "\n";
                detailedMessage += "Output Text: " + response.Text + "\n";
            }
            Send(detailedMessage);
        }

        /// <summary>
        /// Sends error Message
        /// </summary>
        /// <param name="currentRequest">The executed request class</param>
        /// <param name="response">The server response</param>
        /// <param name="exceptionMessage">The exception message</param>
        public static void Send(RequestHelper currentRequest, ResponseHelper response, string exceptionMessage, string exception2Message)
        {
            // Error, send message to developers
            string detailedMessage = string.Empty;
            detailedMessage += "URL: " + currentRequest.Uri + "\n";

            // Each exception block is written only when its text is non-null, so a report may
            // carry a transport error, a JSON parsing error, both or neither.
            if (exceptionMessage != null)
            {
                detailedMessage += "Resulting Exception: \n";
                detailedMessage += exceptionMessage + "\n";
            }

            if (exception2Message != null)
            {
                detailedMessage += "JSON Parsing Exception: \n";
                detailedMessage += exception2Message + "\n";
            }
            detailedMessage += "BODY: " + currentRequest.Body + "\n";
            detailedMessage += "METHOD: " + currentRequest.Method + "\n\n";
            detailedMessage += "Output Status: " + response.StatusCode.ToString() + "\n";
            detailedMessage += "Output Text: " + response.Text + "\n";
            Send(detailedMessage);
        }

        /// <summary>
        /// Sends error Message
        /// </summary>
        /// <param name="currentRequest">The executed request class</param>
        /// <param name="exceptionMessage">The exception message</param>
        public static void Send(RequestHelper currentRequest, string exceptionMessage)
        {
            // Error, send message to developers
            string detailedMessage = string.Empty;
            // In this overload the exception text comes last, after the body and method lines and
            // a blank line.
            detailedMessage += "URL: " + currentRequest.Uri + "\n";
            detailedMessage += "Resulting Exception: \n";
            detailedMessage += "BODY: " + currentRequest.Body + "\n";
            detailedMessage += "METHOD: " + currentRequest.Method + "\n\n";
            detailedMessage += exceptionMessage + "\n";
            Send(detailedMessage);
        }

        /// <summary>
        /// Sends error Message
        /// </summary>
        /// <param name="msg">The message to be sent</param>
        private static void Send(string msg)
        {

            // The report is posted with a fresh request that sets no headers and carries the whole
            // message as a raw body string; its success response is discarded.
            RequestHelper currentRequest = new RequestHelper { 
                Uri = RestApi.getAPI_ReportError (), Method = "POST", 
                BodyString = msg
            };
            RestClient.Post(currentRequest)
            .Then(responseCallback => _responseCallback(responseCallback))
            .Catch(errorCallback => _errorCallback(errorCallback));
        }

    }
}
