// Stand-in for the app's remote servers, command line: `--root DIR --port N` serves DIR on
// 127.0.0.1:N until killed.
using System;
using System.Threading;

namespace WebServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = ".";
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--root")
                {
                    root = args[i + 1];
                }
                else if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else
                {
                    Console.Error.WriteLine("usage: WebServer --root DIR --port N");
                    return 2;
                }
            }
            var server = new FileServer(root, port);
            server.Start();
            Console.WriteLine("WebServer: serving " + server.Root + " on http://127.0.0.1:" + server.Port + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
