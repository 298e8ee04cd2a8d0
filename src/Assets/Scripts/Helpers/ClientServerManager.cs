using Assets.Scripts.Api;
using Proyecto26;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// retryCounter travels with the request object. Every retry reuses this same instance and sees
    /// the value GameManager returned on the previous failure.
    /// </summary>
    public class CSRequestHelper : RequestHelper
    {
        public int retryCounter = 2;
    }

    public static class ClientServerManager
    {
        /// <summary>
        /// This method is being used to send server calls
        /// </summary>
        /// <typeparam name="T">The class we want to be returned</typeparam>
        /// <param name="request">The request body (only POST, PUT, DELETE)</param>
        /// <param name="responseCallback">The returned object</param>
        public static void SendServerCall<T>(CSRequestHelper request, UnityAction<T> responseCallback, bool shouldShowLoading = true, bool shouldBlockUiEvents = false) where T : class
        {
            // Method is checked before ToUpper, which would throw on null.
            if (string.IsNullOrEmpty(request.Method))
            {
                Debug.LogError("Request Method should not be NULL!!!");
                throw new InvalidOperationException("Request Method should not be NULL!!!");
            }

            // Switch the method and invoke appropriate method.
            switch (request.Method.ToUpper())
            {
                // ToUpper makes the match case-insensitive, so "get" and "Get" both reach
                // SendGetCall.
                case "GET":     { SendGetCall(request, responseCallback, shouldShowLoading, shouldBlockUiEvents); break; }

                case "POST":    {  SendPostCall(request, responseCallback, shouldShowLoading, shouldBlockUiEvents); break; }
                case "PUT":     {  SendPutCall(request, responseCallback, shouldShowLoading, shouldBlockUiEvents); break; }
                case "DELETE":  { SendDeleteCall(request, responseCallback, shouldShowLoading, shouldBlockUiEvents); break; }
                // Any other verb throws, and nothing is sent.
                default:
                    Debug.LogError("Unidentified Request Method!!!");
                    throw new FormatException("Unidentified Request Method!!!");
            }
        }

        /// <summary>
        /// Sends Get call to the server
        /// </summary>
        private static void SendGetCall<T>(CSRequestHelper request, UnityAction<T> responseCallback, bool shouldShowLoading, bool shouldBlockUiEvents) where T : class
        {
            if (shouldShowLoading)
            {
                // The overlay is shown only when asked for. It is hidden again in the response
                // callback on both success and failure.
                LoadingPanel.instance.EnableDisableObject(shouldShowLoading, shouldBlockUiEvents);
            }

            RestClient.Get(request, (error, response) =>
            {
                if (shouldShowLoading)
                {
                    // The overlay is hidden before parsing, so an exception in the caller's
                    // callback cannot leave it on screen.
                    LoadingPanel.instance.EnableDisableObject(false, false);
                }

                // Parse server response and invoke OK call with selected return type
                string parseError = error == null && response.StatusCode == 200 ? ParseResponseWithCallback<T>(request, response, responseCallback) : null;
                // A call counts as failed on a transport error, a non-200 status, or an exception
                // while parsing or inside the callback. Only a 200 response without error is parsed
                // and handed to the callback.
                if (error != null || response.StatusCode != 200 || parseError != null)
                {
                    Debug.Log("error1=" + error);
                    Debug.Log("error2=" + parseError);
                    Debug.Log("statusCode=" + response.StatusCode);

                    // The report goes to the server only once retryCounter is at or below zero, so
                    // earlier failed attempts are logged but not reported.
                    if (request.retryCounter <= 0)
                        ErrorReporting.Send2(request, response.StatusCode, error?.ToString(), parseError);
                    // retryCounter is replaced by Response_ErrorRetry's return value. The lambda
                    // re-sends the same request object.
                    request.retryCounter = GameManager.instance.Response_ErrorRetry(request.retryCounter, () =>
                    {
                            // Request the URL again.
                            Debug.Log("Retrying.. => "+request.Uri);
                            SendGetCall(request, responseCallback, shouldShowLoading, shouldBlockUiEvents);
                    });
                }
            });
        }

        /// <summary>
        /// Sends Post call to the server
        /// </summary>
        private static void SendPostCall<T>(CSRequestHelper request, UnityAction<T> responseCallback, bool shouldShowLoading, bool shouldBlockUiEvents) where T : class
        {
            if (shouldShowLoading)
            {
                LoadingPanel.instance.EnableDisableObject(shouldShowLoading, shouldBlockUiEvents);
            }

            RestClient.Post(request, (error, response) =>
            {
                if (shouldShowLoading)
                {
                    LoadingPanel.instance.EnableDisableObject(false, false);
                }

                // Parse server response and invoke OK call with selected return type
                string parseError = error == null && response.StatusCode == 200 ? ParseResponseWithCallback<T>(request, response, responseCallback) : null;
                // Same failure, reporting and retry rules as the GET path.
                if (error != null || response.StatusCode != 200 || parseError != null) {
                    if (request.retryCounter <= 0)
                        ErrorReporting.Send2(request, response.StatusCode, error?.ToString(), parseError);
                    request.retryCounter = GameManager.instance.Response_ErrorRetry(request.retryCounter, () =>
                    {
                        SendPostCall(request, responseCallback, shouldShowLoading, shouldBlockUiEvents);
                    });
                }
            });
        }

        /// <summary>
        /// Sends Put call to the server
        /// </summary>
        private static void SendPutCall<T>(CSRequestHelper request, UnityAction<T> responseCallback, bool shouldShowLoading, bool shouldBlockUiEvents) where T : class
        {
            if (shouldShowLoading)
            {
                LoadingPanel.instance.EnableDisableObject(shouldShowLoading, shouldBlockUiEvents);
            }

            RestClient.Put(request, (error, response) =>
            {
                if (shouldShowLoading)
                {
                    LoadingPanel.instance.EnableDisableObject(false, false);
                }

                // Parse server response and invoke OK call with selected return type
                string parseError = error == null && response.StatusCode == 200 ? ParseResponseWithCallback<T>(request, response, responseCallback) : null;
                // Same failure, reporting and retry rules as the GET path.
                if (error != null || response.StatusCode != 200 || parseError != null) {
                    if (request.retryCounter <= 0)
                        ErrorReporting.Send2(request, response.StatusCode, error?.ToString(), parseError);
                    request.retryCounter = GameManager.instance.Response_ErrorRetry(request.retryCounter, () =>
                    {
                            SendPutCall(request, responseCallback, shouldShowLoading, shouldBlockUiEvents);
                    });
                }
            });
        }

        /// <summary>
        /// Sends Delete call to the server
        /// </summary>
        private static void SendDeleteCall<T>(CSRequestHelper request, UnityAction<T> responseCallback, bool shouldShowLoading, bool shouldBlockUiEvents) where T : class
        {
            if (shouldShowLoading)
            {
                LoadingPanel.instance.EnableDisableObject(shouldShowLoading, shouldBlockUiEvents);
            }

            RestClient.Delete(request, (error, response) =>
            {
                if (shouldShowLoading)
                {
                    LoadingPanel.instance.EnableDisableObject(false, false);
                }

                // Parse server response and invoke OK call with selected return type
                string parseError = error == null && response.StatusCode == 200 ? ParseResponseWithCallback<T>(request, response, responseCallback) : null;
                // Same failure, reporting and retry rules as the GET path.
                if (error != null || response.StatusCode != 200 || parseError != null) {
                    if (request.retryCounter <= 0)
                        ErrorReporting.Send2(request, response.StatusCode, error?.ToString(), parseError);
                    request.retryCounter = GameManager.instance.Response_ErrorRetry(request.retryCounter, () =>
                    {
                            SendDeleteCall(request, responseCallback, shouldShowLoading, shouldBlockUiEvents);
                    });
                }
            });
        }

        /// <summary>
        /// Parses the json response
        /// </summary>
        /// <typeparam name="T">The expected to be returned class type</typeparam>
        private static string ParseResponseWithCallback<T>(CSRequestHelper request, ResponseHelper serverResponse, UnityAction<T> responseCallback) where T : class
        {
            try
            {
                T classObj;
                // A ResponseHelper is handed over unparsed and a string gets the raw body. Every
                // other type goes through JsonUtility, which fills only serializable public
                // fields.
                if (typeof(T) == typeof(ResponseHelper))
                {
                    // Case the response type should be same as the server response (Helps in not parsing again)
                    classObj = serverResponse as T;
                }
                else if (typeof(T) == typeof(string))
                {
                    classObj = serverResponse.Text as T;
                }
                else
                {
                    // Parsing the response to the selected response type
                    classObj = JsonUtility.FromJson<T>(serverResponse.Text);
                }

                // Then invoke callback
                if (responseCallback != null && classObj != null)
                    responseCallback(classObj);
            }
            catch (Exception ex)
            {
                // Exceptions are returned rather than thrown. The caller can then treat them as a
                // failure and include the text in the report. This also covers exceptions thrown
                // by the callback itself.
                return ex.ToString();
            }
            // Null means the response was parsed and delivered.
            return null;
        }
    }
}
