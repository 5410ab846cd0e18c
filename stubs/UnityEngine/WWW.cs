// Stand-in for the Unity engine's WWW: an HTTP POST on a background task (10 s timeout), polled through isDone.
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

        public WWW(string url, byte[] postData)
        {
            m_task = Fetch(url, postData);
            s_open.Add(this);
        }

        private static async Task<string> Fetch(string url, byte[] postData)
        {
            using (HttpResponseMessage r = await s_client.PostAsync(url, new ByteArrayContent(postData)).ConfigureAwait(false))
            {
                string body = await r.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!r.IsSuccessStatusCode)
                    throw new HttpRequestException((int)r.StatusCode + " " + r.ReasonPhrase);
                return body;
            }
        }

        // Requests whose completion the game has not yet seen through isDone.
        internal static int Pending { get { return s_open.Count; } }

        // Blocks until every open request has its answer (or failed), so game time does not run on
        // while the network works and a run plays the same frames every time.
        internal static void WaitAll()
        {
            Task[] tasks = s_open.ConvertAll(w => (Task)w.m_task).ToArray();
            try { Task.WaitAll(tasks); } catch (AggregateException) { }
        }

        public bool isDone
        {
            get
            {
                if (!m_task.IsCompleted)
                    return false;
                s_open.Remove(this);
                return true;
            }
        }

        public string text { get { return m_task.IsCompletedSuccessfully ? m_task.Result : ""; } }

        // Null until done and on success; the failure message otherwise (the client's timeout cancels the task).
        public string error
        {
            get { return m_task.IsFaulted ? m_task.Exception.GetBaseException().Message : m_task.IsCanceled ? "Request timeout" : null; }
        }

        public void Dispose() { s_open.Remove(this); }
    }
}
