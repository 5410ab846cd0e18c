// Stand-in for the Unity engine's WWW: an HTTP GET or POST on a background task (10 s timeout), polled through isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly List<WWW> s_open = new List<WWW>();
        private readonly Task<string> m_task;

        public string url { get; private set; }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            m_task = Fetch(url, postData);
            lock (s_open)
                s_open.Add(this);
        }

        private static async Task<string> Fetch(string url, byte[] postData)
        {
            using (HttpResponseMessage r = postData != null
                ? await s_client.PostAsync(url, new ByteArrayContent(postData)).ConfigureAwait(false)
                : await s_client.GetAsync(url).ConfigureAwait(false))
            {
                string body = await r.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!r.IsSuccessStatusCode)
                    throw new HttpRequestException((int)r.StatusCode + " " + r.ReasonPhrase);
                return body;
            }
        }

        // Requests whose completion the game has not yet seen through isDone.
        internal static int Pending { get { lock (s_open) return s_open.Count; } }

        // Blocks until every open request has its answer (or failed), so game time does not run on
        // while the network works and a run plays the same frames every time.
        internal static void WaitAll()
        {
            Task[] tasks;
            lock (s_open)
                tasks = s_open.ConvertAll(w => (Task)w.m_task).ToArray();
            try { Task.WaitAll(tasks); } catch (AggregateException) { }
        }

        public bool isDone
        {
            get
            {
                if (!m_task.IsCompleted)
                    return false;
                lock (s_open)
                    s_open.Remove(this);
                return true;
            }
        }

        public string text { get { return m_task.IsCompleted && m_task.Status == TaskStatus.RanToCompletion ? m_task.Result : ""; } }

        // Null on success; the failure or timeout message otherwise.
        public string error
        {
            get
            {
                if (!m_task.IsCompleted || m_task.Status == TaskStatus.RanToCompletion)
                    return null;
                Exception e = m_task.Exception != null ? m_task.Exception.GetBaseException() : null;
                return e is TaskCanceledException || e is TimeoutException ? "Request timeout" : e != null ? e.Message : "Request cancelled";
            }
        }

        public void Dispose()
        {
            lock (s_open)
                s_open.Remove(this);
        }
    }
}
