// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through System.Net.Http, finished on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient http = new HttpClient();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static string EscapeURL(string s) => HttpUtility.UrlEncode(s);

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>
        /// Each call starts another send, unlike Unity, which throws InvalidOperationException when
        /// a request is sent a second time.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            var send = Send();
            Action poll = null;
            poll = () =>
            {
                if (!send.IsCompleted) return;
                EngineLoop.OnUpdate -= poll;
                isDone = true;
                operation.Complete();
            };
            EngineLoop.OnUpdate += poll;
            return operation;
        }

        async Task Send()
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), MapHost(url));
                if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var h in headers)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var response = await http.SendAsync(message);
                var body = await response.Content.ReadAsByteArrayAsync();
                responseCode = (long)response.StatusCode;
                if (downloadHandler != null) downloadHandler.data = body;
                result = responseCode >= 400 ? Result.ProtocolError : Result.Success;
                if (result == Result.ProtocolError) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host: " + e.Message;
            }
        }

        // STANDIN_HTTP_HOSTS ("id.twitch.tv=http://127.0.0.1:8090;api.twitch.tv=...") points named hosts at stand-in servers.
        internal static string MapHost(string address)
        {
            var uri = new Uri(address);
            var map = (Environment.GetEnvironmentVariable("STANDIN_HTTP_HOSTS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2)).FirstOrDefault(p => p[0].Trim() == uri.Host);
            return map == null ? address : map[1].Trim().TrimEnd('/') + uri.PathAndQuery;
        }

        /// <summary>
        /// This only clears the handler references; a send already started keeps running, and its
        /// poll still completes the operation.
        /// </summary>
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }
    }
}
