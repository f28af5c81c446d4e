using System;
using System.IO;
using System.Net;
using System.Text;
using DataClass.Utils;

namespace DataClass
{
    public class HttpService
    {
        /// <summary>
        /// Posts the text to the URL and returns the reply's text; "" on any failure.
        /// </summary>
        /// <param name="timeout">seconds</param>
        public static string Post(string data, string url, int timeout)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.Timeout = timeout * 1000;
                request.ContentType = "text/plain; charset=utf-8";
                byte[] body = Encoding.UTF8.GetBytes(data ?? "");
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch (Exception)
            {
                return "";
            }
        }
    }

    /// <summary>
    /// JSON bodies of the WeChat official-account API.
    /// </summary>
    public class ReplyType
    {
        /// <summary>
        /// A permanent QR code request with a string scene.
        /// </summary>
        public static string Message_Mould_MakeQRLIMIT(string scene)
        {
            return JsonHelper.ToJson(new { action_name = "QR_LIMIT_STR_SCENE", action_info = new { scene = new { scene_str = scene } } });
        }

        /// <summary>
        /// A temporary QR code request with a string scene.
        /// </summary>
        public static string Message_Mould_MakeQR(string scene)
        {
            return JsonHelper.ToJson(new { expire_seconds = 2592000, action_name = "QR_STR_SCENE", action_info = new { scene = new { scene_str = scene } } });
        }

        /// <summary>
        /// A customer-service text message to one user.
        /// </summary>
        public static string Message_SendText(string openid, string text)
        {
            return JsonHelper.ToJson(new { touser = openid, msgtype = "text", text = new { content = text } });
        }
    }

    /// <summary>
    /// The reply of qrcode/create.
    /// </summary>
    public class ticketdata
    {
        public string ticket { get; set; }
    }
}
