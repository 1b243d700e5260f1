// Stand-in for the app's remote servers (summary, promotion data, ad reports, icon, banner and
// picture downloads): serves files from a folder on 127.0.0.1 and logs every request.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WebServer
{
    public class FileServer
    {
        readonly object logGate = new object();
        HttpListener listener;

        public string Root { get; }
        // The port listened on; with 0 given, a free port chosen by Start.
        public int Port { get; private set; }

        public FileServer(string root, int port = 0)
        {
            Root = Path.GetFullPath(root);
            Port = port;
        }

        public void Start()
        {
            while (true)
            {
                int port = Port != 0 ? Port : FreePort();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    l.Start();
                }
                catch (HttpListenerException)
                {
                    l.Close();
                    if (Port != 0)
                    {
                        throw;
                    }
                    continue; // the free port was taken meanwhile: try another
                }
                listener = l;
                Port = port;
                break;
            }
            new Thread(Serve) { IsBackground = true, Name = "WebServer" }.Start();
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Serve()
        {
            var l = listener;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = l.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("WebServer: " + e.Message);
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string line = request.HttpMethod + " " + request.Url.PathAndQuery + " sign=" + request.Headers["sign"]
                + " " + body.Replace("\r", " ").Replace("\n", " ");
            lock (logGate)
            {
                File.AppendAllText(Path.Combine(Root, "requests.log"), line + Environment.NewLine);
            }

            var response = context.Response;
            string file = FindFile(Uri.UnescapeDataString(request.Url.AbsolutePath));
            if (file == null)
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            byte[] data = File.ReadAllBytes(file);
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        // DIR/a/b, else DIR/a/b.json; null when neither exists or the path leaves the root.
        string FindFile(string urlPath)
        {
            string path = Path.GetFullPath(Path.Combine(Root, urlPath.TrimStart('/')));
            if (!path.StartsWith(Root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
            {
                return null;
            }
            if (File.Exists(path))
            {
                return path;
            }
            if (File.Exists(path + ".json"))
            {
                return path + ".json";
            }
            return null;
        }
    }
}
