// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (the engine is not on this machine).
// A request is answered by an in-process server stand-in registered in Handlers, or by real HTTP
// through HttpClient on a background task for loopback hosts (or any host when the host sets
// AllowRealNetwork); it completes on EngineHost's frame loop, never in the frame it was sent.
// Offline (Application.internetReachability NotReachable) or to an outside host with no stand-in,
// it ends in a network error without any network use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>What an in-process server stand-in is given: the method, the URL and the form fields of a POST.</summary>
    public sealed class WebRequestInfo
    {
        public string Method;
        public string Url;
        public Dictionary<string, string> Form = new Dictionary<string, string>();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();
        static readonly List<UnityWebRequest> s_Pending = new List<UnityWebRequest>();

        /// <summary>
        /// In-process server stand-ins, by host ("ip-api.com") or URL prefix ("https://x.example/api/");
        /// the longest match answers with a status code and a body, or with status 0 while it has no answer
        /// yet (the request stays pending and asks again next frame). Cleared at EngineHost.Reset.
        /// </summary>
        public static readonly Dictionary<string, Func<WebRequestInfo, (long code, string text)>> Handlers = new Dictionary<string, Func<WebRequestInfo, (long code, string text)>>();

        /// <summary>Whether a request that no stand-in answers may reach a non-loopback host (false: it fails as unreachable).</summary>
        public static bool AllowRealNetwork { get; set; }

        readonly WWWForm m_Form;
        UnityWebRequestAsyncOperation m_Operation;
        Func<WebRequestInfo, (long code, string text)> m_Handler;
        Task<(long code, string text, string reason)> m_Task;
        CancellationTokenSource m_Cancel;
        int m_SentFrame;
        bool m_Disposed;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }

        public bool isHttpError
        {
            get { return !isNetworkError && responseCode >= 400; }
        }

        public bool isDone
        {
            get { return m_Operation != null && m_Operation.isDone; }
        }

        UnityWebRequest(string url, string method, WWWForm form)
        {
            this.url = url;
            this.method = method;
            m_Form = form;
            downloadHandler = new DownloadHandlerBuffer();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST", formData);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Operation.m_Progress = () => 0f;
            m_SentFrame = Time.frameCount;
            s_Pending.Add(this);
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return m_Operation;
            m_Handler = FindHandler(url);
            if (m_Handler == null && Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.IsLoopback || AllowRealNetwork))
            {
                m_Cancel = new CancellationTokenSource();
                HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (m_Form != null)
                    message.Content = new FormUrlEncodedContent(m_Form.m_Fields);
                CancellationToken token = m_Cancel.Token;
                m_Task = Task.Run(async () =>
                {
                    using (HttpResponseMessage response = await s_Client.SendAsync(message, token))
                        return ((long)response.StatusCode, await response.Content.ReadAsStringAsync(), response.ReasonPhrase);
                });
            }
            return m_Operation;
        }

        static Func<WebRequestInfo, (long code, string text)> FindHandler(string url)
        {
            string host = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.Host : null;
            return Handlers
                .Where(h => string.Equals(h.Key, host, StringComparison.OrdinalIgnoreCase) || url.StartsWith(h.Key, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(h => h.Key.Length)
                .Select(h => h.Value)
                .FirstOrDefault();
        }

        /// <summary>Called by EngineHost each frame: completes the requests sent in an earlier frame whose answer is ready.</summary>
        internal static void Pump()
        {
            foreach (UnityWebRequest request in s_Pending.ToArray())
            {
                if (request.m_SentFrame >= Time.frameCount || (request.m_Task != null && !request.m_Task.IsCompleted))
                    continue;
                if (request.m_Handler != null && !request.Ask())
                    continue;
                s_Pending.Remove(request);
                request.Finish();
            }
        }

        void Finish()
        {
            if (m_Task != null)
            {
                if (m_Task.IsCompletedSuccessfully)
                    SetResponse(m_Task.Result.code, m_Task.Result.text, m_Task.Result.reason);
                else
                    SetNetworkError(m_Task.Exception?.GetBaseException().Message ?? "Request aborted");
            }
            else if (m_Handler == null)
            {
                SetNetworkError("Cannot resolve destination host");
            }
            m_Operation.Complete();
        }

        /// <summary>Asks the stand-in; false while it has no answer yet (status 0: the request stays pending, as on a slow network).</summary>
        bool Ask()
        {
            WebRequestInfo info = new WebRequestInfo { Method = method, Url = url };
            if (m_Form != null)
            {
                foreach (KeyValuePair<string, string> field in m_Form.m_Fields)
                    info.Form[field.Key] = field.Value;
            }
            (long code, string text) answer = m_Handler(info);
            if (answer.code == 0)
                return false;
            SetResponse(answer.code, answer.text, new HttpResponseMessage((HttpStatusCode)answer.code).ReasonPhrase);
            return true;
        }

        void SetResponse(long code, string text, string reason)
        {
            responseCode = code;
            if (downloadHandler != null)
                downloadHandler.text = text ?? "";
            if (code >= 400)
                error = "HTTP/1.1 " + code + " " + reason;
        }

        void SetNetworkError(string message)
        {
            isNetworkError = true;
            error = message;
        }

        public void Dispose()
        {
            if (m_Disposed)
                return;
            m_Disposed = true;
            s_Pending.Remove(this);
            m_Cancel?.Cancel();
        }

        internal static void Reset()
        {
            foreach (UnityWebRequest request in s_Pending.ToArray())
                request.Dispose();
            s_Pending.Clear();
            Handlers.Clear();
            AllowRealNetwork = false;
        }
    }
}
