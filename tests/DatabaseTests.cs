/*
 * Tests the database-backed helpers against a fresh, empty Jet database that Db.New builds from
 * "table:column type,..." specs. The helpers cover pictures read into image lists, team audio that
 * is played and exported as WAV files, a picked file written into a row, and the central
 * connection used by Myclass and LogHelper. Each test fills rows through MyModule.getsqlcom with
 * positional ? parameters, then calls the static helper under test. That helper reads the same
 * file through the redirected MyModule.m_str_sqlcon. Tests run one at a time because that string
 * and Myclass.ConnectionString are shared static state.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataClass;
using DataClass.PlayMp3;
using DataClass.Utils;
using Xunit;

namespace Program.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Encodes a blank PNG of the given width and height 3, so the image tests can tell
        /// pictures apart by Width alone.
        /// </summary>
        private static byte[] Png(int width)
        {
            using (var bmp = new Bitmap(width, 3))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        [Fact]
        public void ImageListsAreMadeFromThePictureColumns()
        {
            // Rows get ids 1, 2, 3 in insert order, as the expected imageid values 1 and 2 below
            // show.
            MyModule m = Db.New("背景图片:照片 image", "环节设置:照片 image,名称 varchar(20)", "系统设置:照片 image,环节名称 varchar(20),名称 varchar(20)");
            m.getsqlcom("insert into 背景图片 (照片) values (?)", Png(1));
            m.getsqlcom("insert into 背景图片 (照片) values (?)", Png(2));
            // Row 3 has a null picture, and no expected entry comes from it.
            m.getsqlcom("insert into 背景图片 (照片) values (null)");
            m.getsqlcom("insert into 环节设置 (照片,名称) values (?,?)", Png(4), "抢答");
            m.getsqlcom("insert into 系统设置 (照片,环节名称,名称) values (?,?,?)", Png(5), "抢答", "计时");

            MakeImageList.Make();
            // Exactly one key, 2, is expected, mapped to the width-2 picture; the width-1 row
            // gives no key.
            Assert.Equal(new object[] { 2 }, MakeImageList.imagelists.Keys.Cast<object>());
            Assert.Equal(2, ((Image)MakeImageList.imagelists[2]).Width);

            var images = MyImageList.MakeMyImageList();
            // Each entry is flattened to table:imageid:part names:width. Only 背景图片 rows carry an
            // imageid. 系统设置 joins 环节名称 and 名称 into 抢答计时. Widths 4 and 5 tie each entry back to its
            // inserted PNG.
            Assert.Equal(new[] { "背景图片:1::1", "背景图片:2::2", "环节设置::抢答:4", "系统设置::抢答计时:5" },
                images.Select(i => i.tablename + ":" + i.imageid + ":" + i.partname + i.childpartname + ":" + i.image.Width));
        }

        [Fact]
        public void SoundIsPlayedFromTheDatabaseAndWrittenToFiles()
        {
            MyModule m = Db.New("代表队信息:名称 varchar(40),音频 image,犯规音频 image");
            // A random team name keeps the exported file names unique in the shared 音频 folder.
            string team = Guid.NewGuid().ToString("N");
            // Row 1 has both sounds, row 2 has none, and row 3 reuses the team name with only
            // 犯规音频, so each export can be traced by its frequency.
            m.getsqlcom("insert into 代表队信息 (名称,音频,犯规音频) values (?,?,?)", team, Sound.Wav(440), Sound.Wav(220));
            m.getsqlcom("insert into 代表队信息 (名称) values (?)", "没有音频");
            m.getsqlcom("insert into 代表队信息 (名称,犯规音频) values (?,?)", team, Sound.Wav(110));

            bool played = false;
            // Sound.Played reports whether audio actually played during the call; id 2 has no
            // audio, so PlayAudio gives false.
            Assert.True(Sound.Played(() => played = DealMusic.PlayAudio("1", "代表队信息")));
            Assert.True(played);
            Assert.False(DealMusic.PlayAudio("2", "代表队信息"));

            string folder = Path.Combine(Application.StartupPath, "音频");
            // Export names are row id plus team name: 犯规音频 goes to the .wav file and 音频 to the
            // 成功.wav file. Row 3 has no 音频, so no 成功 file is expected for it.
            string[] files = { Path.Combine(folder, "1" + team + ".wav"), Path.Combine(folder, "1" + team + "成功.wav"), Path.Combine(folder, "3" + team + ".wav") };
            try
            {
                Assert.True(DealMusic.MakeMusic());
                Assert.Equal(Sound.Wav(220), File.ReadAllBytes(files[0]));
                Assert.Equal(Sound.Wav(440), File.ReadAllBytes(files[1]));
                Assert.Equal(Sound.Wav(110), File.ReadAllBytes(files[2]));
                Assert.False(File.Exists(Path.Combine(folder, "3" + team + "成功.wav")));
            }
            finally
            {
                foreach (string file in files) File.Delete(file);
            }
        }

        [Fact]
        public void ThePickedSoundGoesIntoTheRow()
        {
            MyModule m = Db.New("代表队信息:名称 varchar(40),音频 image");
            m.getsqlcom("insert into 代表队信息 (名称) values (?)", "一队");
            // The file to pick is written outside the database folder and holds a 330 Hz tone, so
            // the stored bytes identify it.
            string wav = Path.Combine(TestDir.New(), "新.wav");
            File.WriteAllBytes(wav, Sound.Wav(330));

            bool changed = false;
            // PickFile types the path into the open file dialog and clicks Open, so
            // ChangeResponderAudio runs unattended and must store the file's bytes in row 1's 音频.
            Dialogs.PickFile(wav, () => changed = DealMusic.ChangeResponderAudio("1", "代表队信息"));
            Assert.True(changed);
            Assert.Equal(Sound.Wav(330), (byte[])m.getnumsql("select 音频 from 代表队信息 where id=1"));
        }

        [Fact]
        public void TheCentralDatabaseTakesLogEntriesWhenItOpens()
        {
            // The central database needs the version, info_management and LogFile tables; Db.File
            // points at it for the redirect below.
            MyModule central = Db.New("软件版本管理:软件名称 varchar(20),版本号 varchar(20)", "info_management:openid varchar(40),组别 varchar(20)",
                "LogFile:orderid varchar(20),softname varchar(20),detail text,time varchar(20)");
            // Myclass.ConnectionString is static, so its previous value is kept here and restored
            // in finally.
            string saved = Myclass.ConnectionString;
            Myclass.ConnectionString = Db.ConnectionString(Db.File);
            try
            {
                Assert.True(Myclass.boolConnect());
                var myclass = new Myclass();
                Assert.Equal(1, myclass.getsqlcom("insert into 软件版本管理 (软件名称,版本号) values (?,?)", new object[] { "翻书", "2.0" }));
                Assert.Equal("2.0", myclass.getsqldata("select 版本号 from 软件版本管理 where 软件名称='翻书'"));
                // A query that finds no row gives the empty string rather than null.
                Assert.Equal("", myclass.getsqldata("select 版本号 from 软件版本管理 where 软件名称='无'"));
                myclass.getsqlcom("insert into info_management (openid,组别) values (?,?)", new object[] { "o1", "管理员" });
                Assert.Equal(new[] { "o1" }, myclass.getListString("select openid from info_management", "openid"));

                // With Myclass connected, the three-argument AppendLog must insert one LogFile row
                // with order id, software name and detail.
                LogHelper.AppendLog("A1", "翻书", "打开了");
                Assert.Equal("A1|翻书|打开了", string.Join("|", central.getDataRow("select orderid,softname,detail from LogFile").ItemArray));
            }
            finally
            {
                Myclass.ConnectionString = saved;
            }

            string detail = Guid.NewGuid().ToString();
            // With the restored string the connection fails, and the same call must then append
            // the detail to info.txt beside the application; a Guid makes it findable there.
            Assert.False(Myclass.boolConnect());
            Assert.Contains(detail, Db.LogGrowth("info.txt", () => LogHelper.AppendLog("A1", "翻书", detail)));
        }
    }
}
