/*
 * Tests the file utilities: zip and unzip with and without a password, extraction kept inside its
 * target folder, and string encryption with MD5. It also covers JSON, HTML and XML reading,
 * copying, downloading, in-use checks, log writing and check codes. Tests that touch disk work in
 * a folder from TestDir.New. Copyfile and the loggers write beside the application, so those tests
 * delete or only read what they add. Downloads come from a LocalHttp server on loopback.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DataClass;
using DataClass.DealXml;
using DataClass.EncryptStr;
using DataClass.Utils;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using DealFileClass = DataClass.DealFile.DealFile;

namespace Program.Tests
{
    public class FileTests
    {
        [Fact]
        public void ZipOfOneFileWithAndWithoutPasswordUnZipsBack()
        {
            string dir = TestDir.New();
            string file = Path.Combine(dir, "题目.txt");
            File.WriteAllText(file, "内容");
            // Zip returns true on success; the second archive is protected with the password 秘密.
            Assert.True(ZipHelper.Zip(file, Path.Combine(dir, "a.zip")));
            Assert.True(ZipHelper.Zip(file, Path.Combine(dir, "b.zip"), "秘密"));
            ZipHelper.UnZip(Path.Combine(dir, "a.zip"), Path.Combine(dir, "a"));
            ZipHelper.UnZip(Path.Combine(dir, "b.zip"), Path.Combine(dir, "b"), "秘密");
            Assert.Equal("内容", File.ReadAllText(Path.Combine(dir, "a", "题目.txt")));
            Assert.Equal("内容", File.ReadAllText(Path.Combine(dir, "b", "题目.txt")));
            // A wrong password must make UnZip throw; any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => ZipHelper.UnZip(Path.Combine(dir, "b.zip"), Path.Combine(dir, "c"), "错"));
            // A missing source gives false and leaves no archive file behind.
            Assert.False(ZipHelper.Zip(Path.Combine(dir, "没有"), Path.Combine(dir, "d.zip")));
            Assert.False(File.Exists(Path.Combine(dir, "d.zip")));
        }

        [Fact]
        public void UnZipMakesSubfoldersAndWritesNoEntryThatClimbsOutOfTheTarget()
        {
            string dir = TestDir.New();
            string zip = Path.Combine(dir, "evil.zip");
            // The archive is built directly with SharpZipLib so it can hold an entry whose name
            // steps to the parent folder; every entry holds the single byte 65, read back as "A".
            using (var s = new ZipOutputStream(File.Create(zip)))
                foreach (string name in new[] { "../outside.txt", "inside.txt", "sub/inner.txt" })
                {
                    s.PutNextEntry(new ZipEntry(name));
                    s.Write(new byte[] { 65 }, 0, 1);
                }
            // UnZip must create the sub folder for sub/inner.txt, but ../outside.txt must not
            // appear in dir, one level above out.
            ZipHelper.UnZip(zip, Path.Combine(dir, "out"));
            Assert.True(File.Exists(Path.Combine(dir, "out", "inside.txt")));
            Assert.Equal("A", File.ReadAllText(Path.Combine(dir, "out", "sub", "inner.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "outside.txt")));
        }

        [Fact]
        public void EncryptionRoundTripsAndDigestsAreKnown()
        {
            // The one-argument Encrypt and Decrypt round-trip; passing the key ABCD must give a
            // different cipher text.
            string secret = EncryptStr.Encrypt("考试系统");
            Assert.Equal("考试系统", EncryptStr.Decrypt(secret));
            Assert.NotEqual(secret, EncryptStr.Encrypt("考试系统", "ABCD"));
            // The expected value is the lowercase hex MD5 digest of "abc".
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Helper.EncryptString("abc"));
        }

        [Fact]
        public void JsonKeepsOrLeavesOutNulls()
        {
            // An anonymous object with one null member exercises both null modes of ToJson.
            var o = new { 名称 = "苹果", 备注 = (string)null };
            // The default keeps the null, and the space after the colon means the output is
            // expected to be indented.
            Assert.Contains("\"备注\": null", JsonHelper.ToJson(o));
            // Passing true drops null members entirely.
            Assert.DoesNotContain("备注", JsonHelper.ToJson(o, true));
            Assert.Equal("苹果", JsonHelper.FromJson<Newtonsoft.Json.Linq.JObject>(JsonHelper.ToJson(o))["名称"].ToString());
            // An empty string gives null rather than throwing.
            Assert.Null(JsonHelper.FromJson<object>(""));
        }

        [Fact]
        public void TextIsReadFromHtmlFilesAndXml()
        {
            // Tags are stripped, and &nbsp; plus the following space collapse to one space.
            Assert.Equal("加粗 文字", HtmlHelper.FilterHtml("<p><b>加粗</b>&nbsp; 文字</p>"));
            // A lone < that opens no tag stays as text.
            Assert.Equal("1 < 2", HtmlHelper.FilterHtml("1 < 2"));
            string dir = TestDir.New();
            string xml = Path.Combine(dir, "config.xml");
            File.WriteAllText(xml, "<config><!-- 地址 --><item name=\"服务器\">127.0.0.1</item><port>80</port></config>");
            // ReadFile returns the text unchanged, or an empty string for a missing file.
            Assert.Equal(File.ReadAllText(xml), FileHelper.ReadFile(xml));
            Assert.Equal("", FileHelper.ReadFile(Path.Combine(dir, "没有.txt")));
            var reader = new DealXml();
            // With an attribute name, GetXmlInfo returns that attribute of config/item; without
            // one, the text of config/port. A missing file or a wrong root gives an empty string.
            Assert.Equal("服务器", reader.GetXmlInfo(xml, "config", "item", "name"));
            Assert.Equal("80", reader.GetXmlInfo(xml, "config", "port"));
            Assert.Equal("", reader.GetXmlInfo(Path.Combine(dir, "没有.xml"), "config", "port"));
            Assert.Equal("", reader.GetXmlInfo(xml, "settings", "port"));
            // Reading must leave the file as it was, comment and layout included.
            Assert.Equal("<config><!-- 地址 --><item name=\"服务器\">127.0.0.1</item><port>80</port></config>", File.ReadAllText(xml));
        }

        [Fact]
        public void FilesAndFoldersAreCopied()
        {
            string dir = TestDir.New();
            File.WriteAllText(Path.Combine(dir, "a.txt"), "A");
            // Copyfile copies into the application's startup folder and returns the new path; the
            // copy is deleted in finally because it lands beside the application.
            string copy = DealFileClass.Copyfile(Path.Combine(dir, "a.txt"));
            try
            {
                Assert.Equal(Application.StartupPath, Path.GetDirectoryName(copy.Replace('\\', '/')));
                Assert.Equal("A", File.ReadAllText(copy));
            }
            finally { File.Delete(copy); }
            // A missing source gives an empty string.
            Assert.Equal("", DealFileClass.Copyfile(Path.Combine(dir, "没有.txt")));

            Directory.CreateDirectory(Path.Combine(dir, "src", "sub"));
            File.WriteAllText(Path.Combine(dir, "src", "1.txt"), "1");
            File.WriteAllText(Path.Combine(dir, "src", "sub", "2.txt"), "2");
            // CopyDirectory places the source folder itself under dest, so files land at dest/src,
            // with subfolders copied too.
            DealFileClass.CopyDirectory(Path.Combine(dir, "src"), Path.Combine(dir, "dest"));
            Assert.Equal("1", File.ReadAllText(Path.Combine(dir, "dest", "src", "1.txt")));
            Assert.Equal("2", File.ReadAllText(Path.Combine(dir, "dest", "src", "sub", "2.txt")));
        }

        [Fact]
        public void FilesAreDownloadedAndTestedForUse()
        {
            string dir = TestDir.New();
            using (var http = new LocalHttp())
            {
                http.Files["/f.txt"] = Encoding.UTF8.GetBytes("下载");
                // The folder new does not exist yet, so DownLoadFile must create it before
                // writing.
                Assert.True(DealFileClass.DownLoadFile(http.Url("/f.txt"), Path.Combine(dir, "new", "f.txt")));
                Assert.Equal("下载", File.ReadAllText(Path.Combine(dir, "new", "f.txt")));
                // A 404 response and a string that is not a URL both give false.
                Assert.False(DealFileClass.DownLoadFile(http.Url("/没有.txt"), Path.Combine(dir, "g.txt")));
                Assert.False(DealFileClass.DownLoadFile("not a url", Path.Combine(dir, "h.txt")));
            }
            string file = Path.Combine(dir, "new", "f.txt");
            // DealFile.IsFileInUse is expected to be true for a free file and false while an
            // exclusive stream holds it; DealAsposeWord.IsFileInUse gives the reverse.
            Assert.True(DealFileClass.IsFileInUse(file));
            Assert.False(DataClass.DealAsposeWord.DealAsposeWord.IsFileInUse(file));
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.False(DealFileClass.IsFileInUse(file));
                Assert.True(DataClass.DealAsposeWord.DealAsposeWord.IsFileInUse(file));
            }
        }

        [Fact]
        public void LogsAreWrittenAppendedOrReplaced()
        {
            // WriteLog(title, name, text, append) writes to BaseDirectory/title/name.txt; the
            // unique title lets finally delete the whole folder.
            string title = "测试" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, title, "日志.txt");
            try
            {
                LogHelper.WriteLog(title, "日志", "第一", true);
                LogHelper.WriteLog(title, "日志", "第二", true);
                Assert.Contains("第一", File.ReadAllText(file));
                Assert.Contains("第二", File.ReadAllText(file));
                // With append set to false the file is replaced, so earlier entries are gone.
                LogHelper.WriteLog(title, "日志", "第三", false);
                Assert.DoesNotContain("第一", File.ReadAllText(file));
            }
            finally { Directory.Delete(Path.GetDirectoryName(file), true); }
            string info = Guid.NewGuid().ToString();
            // The one-argument AppendLog appends 消息: and the text to log.txt beside the
            // application; LogGrowth returns only the added part.
            Assert.Contains("消息:" + info, Db.LogGrowth("log.txt", () => LogHelper.AppendLog(info)));
        }

        [Fact]
        public void CheckCodesHaveTheAskedLengthOfDigitsAndCapitals()
        {
            // The long length makes any character that is not a digit or capital letter likely to
            // appear if the generator allowed it.
            string code = new MyModule().GenerateCheckCode(200);
            Assert.Equal(200, code.Length);
            Assert.All(code, c => Assert.True(c >= '0' && c <= '9' || c >= 'A' && c <= 'Z'));
        }
    }
}
