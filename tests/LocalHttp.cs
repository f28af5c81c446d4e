/*
 * Runs a loopback HTTP server for one test. A background thread answers each request with the
 * bytes stored in Files for its unescaped path, or a 404, and records every path in Asked. Tests
 * fill Files before requesting a URL. Dispose closes the listener, which ends the thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Program.Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 for one test: serves the given bodies by path (any other path is
    /// 404) and keeps the paths asked for.
    /// </summary>
    public sealed class LocalHttp : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly List<string> Asked = new List<string>();
        public readonly int Port;

        public LocalHttp()
        {
            // Port 0 lets the system pick a free port; the probe is stopped so HttpListener can
            // bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c;
                    // GetContext throws once Dispose closes the listener, and returning ends the
                    // thread.
                    try { c = listener.GetContext(); } catch (Exception) { return; }
                    // Unescaping lets non-ASCII paths match their Files keys.
                    string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
                    lock (Asked) Asked.Add(path);
                    if (Files.TryGetValue(path, out byte[] body)) c.Response.OutputStream.Write(body, 0, body.Length);
                    else c.Response.StatusCode = 404;
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public string Url(string path) { return "http://127.0.0.1:" + Port + path; }

        public void Dispose() { listener.Close(); }
    }
}
