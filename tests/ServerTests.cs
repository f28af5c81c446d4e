using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataClass;
using DataClass.Utils;
using WeChatStandIn;
using Xunit;

namespace Program.Tests
{
    public class ServerTests
    {
        /// <summary>
        /// Folder next to the executable where DownImage is expected to store fetched pictures.
        /// </summary>
        private static readonly string Images = Path.Combine(Application.StartupPath, "images");

        [Fact]
        public void BoolnetPingsTheServerSetting()
        {
            try
            {
                // A loopback address must count as reachable, and a host under the reserved
                // .invalid domain must not.
                MyModule.ServerAddress = "127.0.0.1";
                Assert.True(new MyModule().boolnet());
                MyModule.ServerAddress = "no-such-host.invalid";
                Assert.False(new MyModule().boolnet());
            }
            finally
            {
                MyModule.ServerAddress = "203.0.113.10";
            }
        }

        [Fact]
        public void DownImageFetchesMissingPicturesFromTheServerSetting()
        {
            string name = Guid.NewGuid().ToString("N") + ".png";
            byte[] png = File.ReadAllBytes(Pictures.Png(Path.Combine(TestDir.New(), "a.png"), 3));
            using (var http = new LocalHttp())
            {
                // The picture is registered under the fixed prefix, the subject passed to
                // DownImage and its name, so the test passes only if DownImage asks for that path.
                http.Files["/dbzujuansystem/数学//" + name] = png;
                MyModule.ServerAddress = "127.0.0.1:" + http.Port;
                try
                {
                    // Of the two img tags, only the bare file name is fetched and inlined as a
                    // base64 data URI. The relative ../up.png source stays as it was, and exactly
                    // one request reaches the server.
                    string html = DataClass.DealHtml.DealHtml.DownImage("<p><img src=\"" + name + "\"><img src=\"../up.png\"></p>", "数学");
                    Assert.Equal(png, File.ReadAllBytes(Path.Combine(Images, name)));
                    Assert.Contains("src=\"data:image/png;base64,", html);
                    Assert.Contains("src=\"../up.png\"", html);
                    Assert.Single(http.Asked);
                }
                finally
                {
                    MyModule.ServerAddress = "203.0.113.10";
                    File.Delete(Path.Combine(Images, name));
                }
            }
        }

        private static MyModule Central()
        {
            // Creates a database with the tables the code under test reads, stores TOKEN1 as the
            // access token, and points Myclass at the same file.
            MyModule central = Db.New("AccessToken:AccessToken varchar(40)", "软件版本管理:软件名称 varchar(20),版本号 varchar(20)",
                "info_management:openid varchar(40),组别 varchar(20)", "LogFile:orderid varchar(20),softname varchar(20),detail text,time varchar(20)");
            central.getsqlcom("insert into AccessToken (AccessToken) values (?)", "TOKEN1");
            Myclass.ConnectionString = Db.ConnectionString(Db.File);
            return central;
        }

        [Fact]
        public void MakeQrReturnsThePictureServedForItsOwnTicket()
        {
            string saved = Myclass.ConnectionString;
            Central();
            string soft = "翻书" + Guid.NewGuid().ToString("N");
            try
            {
                using (var server = new WeChatServer())
                {
                    using (Image limit = MakeQRClass.MakeQr(soft, "A1"))
                    using (Image again = MakeQRClass.MakeQr(soft, "A1"))
                        Pictures.AssertSame(WeChatServer.Picture(WeChatServer.Ticket("5|" + soft + "|A1")), again);
                    // With three arguments, the ticket starts with 1 and carries the name, the
                    // phone number and a fixed text. Afterwards both the soft-named temp.jpg and
                    // the plain temp.jpg must exist in the start-up folder.
                    using (Image temp = MakeQRClass.MakeQr(soft, "张三", "13800000000"))
                        Pictures.AssertSame(WeChatServer.Picture(WeChatServer.Ticket("1|" + soft + "|张三|13800000000|系统自动生成")), temp);
                    Assert.True(File.Exists(Path.Combine(Application.StartupPath, soft + "temp.jpg")));
                    Assert.True(File.Exists(Path.Combine(Application.StartupPath, "temp.jpg")));
                    Assert.All(server.Posts, p => Assert.Contains("access_token=TOKEN1", p.Key));
                }
                // Once the server is disposed, MakeQr returns the bundled resource picture
                // instead.
                using (Image fallback = MakeQRClass.MakeQr(soft, "A1"))
                    Pictures.AssertSame(Resource1.公众号二维码, fallback);
            }
            finally
            {
                Myclass.ConnectionString = saved;
                File.Delete(Path.Combine(Application.StartupPath, soft + "temp.jpg"));
                File.Delete(Path.Combine(Application.StartupPath, "temp.jpg"));
            }
        }

        [Fact]
        public void AReportIsUploadedAndSentToEachAdministrator()
        {
            string saved = Myclass.ConnectionString;
            MyModule central = Central();
            // Of these three rows, the test expects messages only for admin1 and eng1, not for
            // user1.
            central.getsqlcom("insert into info_management (openid,组别) values (?,?)", "admin1", "管理员");
            central.getsqlcom("insert into info_management (openid,组别) values (?,?)", "eng1", "软件工程师");
            central.getsqlcom("insert into info_management (openid,组别) values (?,?)", "user1", "用户");
            try
            {
                using (var server = new WeChatServer())
                {
                    LogHelper.AppendLog(new InvalidOperationException("磁盘已满"));
                    var uploads = server.Posts.Where(p => p.Key.StartsWith("/UploadErrorLog.aspx?site=")).ToList();
                    var messages = server.Posts.Where(p => p.Key.StartsWith("/cgi-bin/message/custom/send?access_token=TOKEN1")).Select(p => p.Value).ToList();
                    Assert.Single(uploads);
                    Assert.Contains("磁盘已满", uploads[0].Value);
                    // The link sent to administrators is rebuilt from the site value of the upload
                    // request plus .txt.
                    string address = "http://www.errorlog.example/" + uploads[0].Key.Substring("/UploadErrorLog.aspx?site=".Length) + ".txt";
                    Assert.Equal(2, messages.Count);
                    Assert.Contains(messages, m => m.Contains("\"admin1\"") && m.Contains(address));
                    Assert.Contains(messages, m => m.Contains("\"eng1\"") && m.Contains(address));
                }
            }
            finally
            {
                Myclass.ConnectionString = saved;
            }
        }
    }
}
