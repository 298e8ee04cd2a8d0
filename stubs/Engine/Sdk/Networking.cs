// Stand-in for the engine's UnityEngine.Networking: UnityWebRequest.Get over System.Net.Http, for AssetCache's
// downloads; the request finishes on the main thread.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }
    }

    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        internal bool done;
        public override bool keepWaiting { get { return !done; } }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        public string url { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Loop.BeginWork();
            Task.Run(async () =>
            {
                try
                {
                    using (var answer = await client.GetAsync(url))
                    {
                        responseCode = (long)answer.StatusCode;
                        downloadHandler.data = await answer.Content.ReadAsByteArrayAsync();
                        if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + answer.ReasonPhrase;
                    }
                }
                catch (Exception e) { isNetworkError = true; error = e.Message; }
                Loop.Post(() => op.done = true);
                Loop.EndWork();
            });
            return op;
        }

        /// <summary>
        /// Nothing is released here, where the engine's Dispose frees the request's native
        /// resources. The shared HttpClient stays open.
        /// </summary>
        public void Dispose() { }
    }
}
