// Stand-in for UnityToolbag.ConsoleServer: the debug console over HTTP on 127.0.0.1, plain
// replacement, not the library's code.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityToolbag.ConsoleServer
{
    public class ConsoleServer
    {
        public static readonly ConsoleServer Instance = new ConsoleServer();

        // Work handed from the HTTP threads to the engine's main thread.
        class Job
        {
            public Func<string, string> action;
            public string body;
            public readonly TaskCompletionSource<string> done = new TaskCompletionSource<string>();
        }

        readonly ConcurrentDictionary<string, Func<string, string>> actions = new ConcurrentDictionary<string, Func<string, string>>();
        readonly ConcurrentQueue<Job> queue = new ConcurrentQueue<Job>();
        HttpListener listener;
        bool sendLogs;
        ConsoleServerRunner runner;

        // Listens on http://127.0.0.1:port/; a server already started makes this a no-op.
        // With logs true, each answer is followed by the Debug lines logged while the action ran.
        public void StartServer(int port, bool logs)
        {
            EnsureRunner();
            if (listener != null)
            {
                return;
            }
            var l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try
            {
                l.Start();
            }
            catch (HttpListenerException e)
            {
                l.Close();
                Debug.LogError("ConsoleServer: cannot listen on 127.0.0.1:" + port + ": " + e.Message);
                return;
            }
            sendLogs = logs;
            listener = l;
            new Thread(() => Listen(l)) { IsBackground = true, Name = "ConsoleServer" }.Start();
        }

        // POST /<key> with a chunk as its body runs action(chunk) on the main thread during the
        // next frame and answers with its returned text.
        public void AddLuaStartAction(Func<string, string> action, string key)
        {
            EnsureRunner();
            actions[key] = action;
        }

        // The hidden object whose Update runs the queued work; made again if it was destroyed.
        void EnsureRunner()
        {
            if (runner == null)
            {
                var go = new GameObject("[ConsoleServer]");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<ConsoleServerRunner>();
            }
        }

        void Listen(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = l.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            int status = 200;
            string text;
            try
            {
                string key = context.Request.Url.AbsolutePath.TrimStart('/');
                Func<string, string> action;
                if (context.Request.HttpMethod != "POST" || !actions.TryGetValue(key, out action))
                {
                    status = 404;
                    text = "no action " + key;
                }
                else
                {
                    var job = new Job { action = action };
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        job.body = reader.ReadToEnd();
                    }
                    queue.Enqueue(job);
                    text = job.done.Task.Result; // waits for the next frame
                }
            }
            catch (Exception e)
            {
                status = 500;
                text = (e.InnerException ?? e).ToString();
            }
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        // Main thread: runs every queued action.
        internal void RunQueued()
        {
            Job job;
            while (queue.TryDequeue(out job))
            {
                int before;
                lock (StandIn.Logs) before = StandIn.Logs.Count;
                try
                {
                    var sb = new StringBuilder(job.action(job.body));
                    if (sendLogs)
                    {
                        List<string> logs = StandIn.Logs;
                        lock (logs)
                        {
                            for (int i = Math.Min(before, logs.Count); i < logs.Count; i++)
                            {
                                sb.Append('\n').Append(logs[i]);
                            }
                        }
                    }
                    job.done.SetResult(sb.ToString());
                }
                catch (Exception e)
                {
                    job.done.SetException(e);
                }
            }
        }
    }

    class ConsoleServerRunner : MonoBehaviour
    {
        void Update()
        {
            ConsoleServer.Instance.RunQueued();
        }
    }
}
