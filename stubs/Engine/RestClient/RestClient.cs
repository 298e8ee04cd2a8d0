// Stand-in for the Proyecto26 RestClient, working over System.Net.Http: the request's Body is sent as JsonUtility.ToJson
// makes it (else BodyString), as application/json, with its Headers. Answers come back on the main thread through the
// engine's frame loop. A status of 400 or more, or no answer at all, is an error: the callback form gets a
// RequestException together with the response (status 0 and empty text when nothing came back); the promise form
// rejects with the RequestException, which carries the status and the response text.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using RSG;
using UnityEngine;

namespace Proyecto26
{
    public class RequestHelper
    {
        public string Uri { get; set; }
        public string Method { get; set; }
        public object Body { get; set; }
        public string BodyString { get; set; }
        public Dictionary<string, string> Headers { get; set; }
    }

    public class ResponseHelper
    {
        internal ResponseHelper(long statusCode, string text) { StatusCode = statusCode; Text = text; }
        public long StatusCode { get; private set; }
        public string Text { get; private set; }
    }

    public class RequestException : Exception
    {
        internal RequestException(string message, long statusCode, string response) : base(message)
        {
            StatusCode = statusCode;
            Response = response;
        }

        public long StatusCode { get; private set; }
        public string Response { get; private set; }
    }

    public static class RestClient
    {
        /// <summary>
        /// The HttpClient's default 100-second timeout applies, so a slower answer ends as status 0
        /// with empty text here. Under the real client, the UnityWebRequest has no timeout unless
        /// the request sets one.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        public static void Request(RequestHelper options, Action<RequestException, ResponseHelper> callback)
        {
            Loop.BeginWork();
            Task.Run(() => Send(options, callback));
        }

        public static void Get(RequestHelper options, Action<RequestException, ResponseHelper> callback) { options.Method = "GET"; Request(options, callback); }
        public static void Post(RequestHelper options, Action<RequestException, ResponseHelper> callback) { options.Method = "POST"; Request(options, callback); }
        public static void Put(RequestHelper options, Action<RequestException, ResponseHelper> callback) { options.Method = "PUT"; Request(options, callback); }
        public static void Delete(RequestHelper options, Action<RequestException, ResponseHelper> callback) { options.Method = "DELETE"; Request(options, callback); }

        public static IPromise<ResponseHelper> Post(RequestHelper options)
        {
            var promise = new Promise<ResponseHelper>();
            Post(options, (error, response) =>
            {
                if (error != null) promise.Reject(error);
                else promise.Resolve(response);
            });
            return promise;
        }

        static async Task Send(RequestHelper options, Action<RequestException, ResponseHelper> callback)
        {
            RequestException error = null;
            ResponseHelper response;
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(options.Method), options.Uri))
                {
                    string body = options.Body != null ? JsonUtility.ToJson(options.Body) : options.BodyString;
                    if (!string.IsNullOrEmpty(body))
                    {
                        request.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(body));
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    }
                    if (options.Headers != null)
                        foreach (var h in options.Headers)
                        {
                            if (request.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                            else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    using (var answer = await client.SendAsync(request))
                    {
                        long status = (long)answer.StatusCode;
                        response = new ResponseHelper(status, await answer.Content.ReadAsStringAsync());
                        if (status >= 400)
                            error = new RequestException("HTTP/1.1 " + status + " " + answer.ReasonPhrase, status, response.Text);
                    }
                }
            }
            catch (Exception e)
            {
                response = new ResponseHelper(0, "");
                error = new RequestException(e.Message, 0, "");
            }
            Loop.Post(() => callback(error, response));
            Loop.EndWork();
        }
    }
}
