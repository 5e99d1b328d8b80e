// Stands in for the hosting of the game's servers: a small HttpListener on 127.0.0.1 and a free port, started on construction.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
    public abstract class LocalServer : IDisposable
    {
        private readonly HttpListener listener;

        public string BaseUrl { get; }

        protected LocalServer()
        {
            for (int attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listener = new HttpListener();
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                try
                {
                    listener.Start();
                    BaseUrl = $"http://127.0.0.1:{port}";
                    break;
                }
                catch (HttpListenerException) when (attempt < 5)
                {
                    listener.Close();
                }
            }
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    lock (this)
                    {
                        Handle(context.Request, body, context.Response);
                    }
                }
                catch (Exception e)
                {
                    try { Reply(context.Response, 500, "{\"status\":\"ERROR\",\"message\":\"" + e.GetType().Name + "\"}"); } catch (Exception) { }
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        protected abstract void Handle(HttpListenerRequest request, string body, HttpListenerResponse response);

        protected static void Reply(HttpListenerResponse response, int status, string text)
        {
            Reply(response, status, Encoding.UTF8.GetBytes(text), "application/json");
        }

        protected static void Reply(HttpListenerResponse response, int status, byte[] bytes, string contentType)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
