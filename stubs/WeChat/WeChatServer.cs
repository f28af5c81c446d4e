// Stand-in for the WeChat official-account API (api.weixin.qq.com, mp.weixin.qq.com) and the
// error-log site (www.errorlog.example), which can't be reached here: a small HTTP server on
// 127.0.0.1, and WebRequest prefixes that send those addresses to it. Started by the tests only,
// never by the library.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace WeChatStandIn
{
    public sealed class WeChatServer : IDisposable
    {
        public static readonly string[] Prefixes = { "https://api.weixin.qq.com/", "https://mp.weixin.qq.com/", "http://www.errorlog.example/" };

        private static string target = "http://127.0.0.1:1/";
        private static bool registered;
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        /// <summary>What was posted: the path and query, then the body.</summary>
        public readonly List<KeyValuePair<string, string>> Posts = new List<KeyValuePair<string, string>>();

        public WeChatServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            target = "http://127.0.0.1:" + port + "/";
            lock (Prefixes)
                if (!registered)
                {
                    foreach (string prefix in Prefixes)
                        WebRequest.RegisterPrefix(prefix, new Redirect());
                    registered = true;
                }
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        /// <summary>The ticket that qrcode/create gives for a scene.</summary>
        public static string Ticket(string scene)
        {
            using (SHA1 sha = SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(scene))).Replace("-", "");
        }

        /// <summary>The picture that showqrcode serves for a ticket: a grid drawn from its hash.</summary>
        public static Bitmap Picture(string ticket)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(ticket));
            var bmp = new Bitmap(16, 16);
            for (int i = 0; i < 256; i++)
                bmp.SetPixel(i % 16, i / 16, (hash[i / 8] >> (i % 8) & 1) == 1 ? Color.Black : Color.White);
            return bmp;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { context.Response.StatusCode = 500; }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            if (context.Request.HttpMethod == "POST")
                lock (Posts) Posts.Add(new KeyValuePair<string, string>(context.Request.Url.PathAndQuery, body));
            var json = new JavaScriptSerializer();
            byte[] reply;
            if (path == "/cgi-bin/qrcode/create")
            {
                var request = (Dictionary<string, object>)json.DeserializeObject(body);
                var scene = (Dictionary<string, object>)((Dictionary<string, object>)request["action_info"])["scene"];
                string ticket = Ticket((string)scene["scene_str"]);
                // Permanent and temporary requests get the same reply, including expire_seconds,
                // and the ticket depends only on the scene, so one scene always gets one ticket.
                // WeChat issues its own tickets and gives permanent codes no expiry.
                reply = Encoding.UTF8.GetBytes(json.Serialize(new { ticket = ticket, expire_seconds = 2592000, url = "http://weixin.qq.com/q/" + ticket }));
            }
            else if (path == "/cgi-bin/showqrcode")
            {
                var ms = new MemoryStream();
                using (Bitmap bmp = Picture(context.Request.QueryString["ticket"]))
                    bmp.Save(ms, ImageFormat.Png);
                context.Response.ContentType = "image/png";
                reply = ms.ToArray();
            }
            else if (path == "/cgi-bin/message/custom/send")
                reply = Encoding.UTF8.GetBytes("{\"errcode\":0,\"errmsg\":\"ok\"}");
            else if (path == "/UploadErrorLog.aspx")
                reply = Encoding.UTF8.GetBytes("ok");
            else
            {
                context.Response.StatusCode = 404;
                reply = new byte[0];
            }
            context.Response.OutputStream.Write(reply, 0, reply.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>Sends a request for one of the prefixes to the local server instead.</summary>
        private sealed class Redirect : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateDefault(new Uri(target + uri.PathAndQuery.TrimStart('/')));
            }
        }
    }
}
