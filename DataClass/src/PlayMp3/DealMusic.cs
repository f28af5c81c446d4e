/*
 * Audio helpers for a WinForms app that keeps sounds both as files under Application.StartupPath
 * and as byte blobs in database tables reached through MyModule. Picked files are either copied
 * beside the program, or read into a blob, previewed through SoundPlayer and saved with a
 * parameterised update. Blobs are played from memory, and MakeMusic writes the blobs of table
 * 代表队信息 out to .wav files in the 音频 folder. The picker methods and PlayAudio show their errors and
 * report failure through a bool result.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Media;
using System.Data;
using DataClass.Utils;

namespace DataClass.PlayMp3
{
    /// <summary>
    /// 更改MP3
    /// </summary>
    public class DealMusic
    {
        /// <summary>
        /// 更改MP3
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns></returns>
        public static bool ChangeAudio(string filename, string filetype)
        {
            try
            {
                // filetype is used directly as the dialog filter, in the form 音频文件(*.wav)|*.wav.
                // The chosen file overwrites StartupPath\filename. Cancelling returns false, and
                // copy errors are shown, logged and return false.
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = filetype;
                ofd.RestoreDirectory = true;
                if (ofd.ShowDialog() == DialogResult.OK)
                {

                    if (!File.Exists(ofd.FileName))
                    {
                        MessageBox.Show("您选择的文件不存在！", "提示！");
                        return false;
                    }
                    File.Copy(ofd.FileName, Application.StartupPath + "\\" + filename, true);
                    return true;                  
                }
                return false;
            }
            catch (Exception ex)
            {
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex);
                return false;
            }
        }
        /// <summary>
        /// 播放音频
        /// </summary>
        /// <param name="str_id"></param>
        /// <param name="str_tabel"></param>
        public static bool PlayAudio(string str_id, string str_tabel)
        {
            return PlayAudio(str_id, str_tabel, "音频");
        }
        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="str_id"></param>
        /// <param name="str_tabel"></param>
        /// <param name="fielname">字段名称</param>
        public static bool PlayAudio(string str_id, string str_tabel, string fielname)
        {
            try
            {
                 MyModule myModule = new MyModule();
                 // str_id goes through int.Parse, so a non-numeric id throws and ends in the
                 // catch; the table and field names are inserted as given. A DBNull field returns
                 // false without playing.
                 Object o = myModule.getnumsql("select " + fielname+" from " + str_tabel + " where id=" + int.Parse(str_id).ToString());
                    if (o == System.DBNull.Value)
                    {
                        
                        return false;
                    }
                    // The field must hold a byte array; any other type fails the cast and is
                    // reported through the catch.
                    byte[] bytes = (byte[])o;
                    MemoryStream ms = new MemoryStream(bytes);
                    PlayMusic(ms);
                    ms.Close();
                    ms.Dispose();
                    return true;
            }
            catch (Exception ex)
            {
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="ms">ms为内存流</param>
        public static void PlayMusic(MemoryStream ms)
        {
            SoundPlayer sp = new SoundPlayer();
            // Rewinding lets a stream that was just written play from its start. Load reads the
            // whole sound synchronously, and Play then plays it on a separate thread and returns
            // at once.
            ms.Position = 0;
            sp.Stream = null;
            sp.Stream = ms;
            sp.Load();
           sp.Play();

        }
        /// <summary>
        /// 播放本地音频
        /// </summary>
        /// <param name="filepath"></param>
        public static void PlayMusic(string filepath)
        {
            PlayMusic(filepath, false);
        }
        public static void PlayMusic(string filepath,bool boolloop)
        {
            // The path is taken relative to StartupPath, and each call gets a new Guid string.
            // IsSingleLoop is set before Open and Play.
            AudioPlay play = new AudioPlay(new AudioModel(Application.StartupPath + "\\" + filepath, Guid.NewGuid().ToString(),null));
            play.IsSingleLoop = boolloop;
            play.Open();
            play.Play();
        }
        /// <summary>
        /// 改变裁判音频
        /// </summary>
        /// <param name="str_id">裁判id</param>
        /// <param name="str_tabel">代表队信息表</param>
        public static bool ChangeResponderAudio(string str_id, string str_tabel)
        {
            return ChangeResponderAudio(str_id, str_tabel, "音频");
        }
        /// <summary>
        /// 改变裁判音频和犯规音频
        /// </summary>
        /// <param name="str_id">裁判id</param>
        /// <param name="str_tabel">代表队信息表</param>
        public static bool ChangeResponderAudio(string str_id, string str_tabel,string fielname)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                // Only .wav files are offered, starting in the 音频 folder under StartupPath. The
                // whole file is read into memory, previewed, and then written through the ?
                // parameter to field fielname of the row whose id matches. The preview starts
                // before the update, so if the update fails the sound still plays and then the
                // error is shown.
                ofd.InitialDirectory = Application.StartupPath + "\\音频\\";
                ofd.Filter = "音频文件(*.wav)|*.wav";
                ofd.RestoreDirectory = true;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    string str = "update " + str_tabel + " set " + fielname +"=? where id=" + int.Parse(str_id).ToString();
                    FileStream streams = new FileStream(ofd.FileName, FileMode.Open);
                    BinaryReader reader = new BinaryReader(streams);
                    Byte[] Buffer = reader.ReadBytes((Int32)streams.Length);
                    reader.Close();
                    streams.Close();
                    streams.Dispose();
                    PlayMusic(new MemoryStream(Buffer));

                    MyModule myModule = new MyModule();
                    myModule.getsqlcom(str, new object[] { Buffer });
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n更换音频失败!", "提示！");
                return false;
            }
        }
        /// <summary>
        /// 制作音频
        /// </summary>
        /// <returns></returns>
        public static bool MakeMusic()
        {
            MyModule myModule = new MyModule();
            // Each row with a 犯规音频 blob gets files named from id and 名称: id 3 and 名称 A give
            // 3A.wav, plus 3A成功.wav when 音频 is also set. Rows without 犯规音频 are skipped entirely,
            // even when 音频 is set.
            DataTable dt = myModule.getDataTable("select * from 代表队信息 order by id");
            string str_dir = Application.StartupPath + "\\音频\\";
            if (!Directory.Exists(str_dir)) Directory.CreateDirectory(str_dir);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["犯规音频"] != System.DBNull.Value)
                {
                    string str_file = str_dir + dt.Rows[i]["id"].ToString() + dt.Rows[i]["名称"].ToString() + ".wav";
                    // Existing files are never overwritten, so a changed blob is not re-exported
                    // until its old file is deleted. There is no try, so database or file errors
                    // reach the caller; otherwise the result is always true.
                    if (!File.Exists(str_file))
                    {
                        byte[] bytes = (byte[])dt.Rows[i]["犯规音频"];
                        FileInfo file = new FileInfo(str_file);
                        FileStream stream = file.OpenWrite();
                        stream.Write(bytes, 0, bytes.Length);  //写入数据
                        stream.Close();
                        stream.Dispose();
                    }
                    str_file = str_dir + dt.Rows[i]["id"].ToString() + dt.Rows[i]["名称"].ToString() + "成功.wav";
                    if (!File.Exists(str_file) && dt.Rows[i]["音频"] != System.DBNull.Value)
                    {
                        byte[] bytes = (byte[])dt.Rows[i]["音频"];
                        FileInfo file = new FileInfo(str_file);
                        FileStream stream = file.OpenWrite();
                        stream.Write(bytes, 0, bytes.Length);  //写入数据
                        stream.Close();
                        stream.Dispose();
                    }
                }
            }
            return true;
        }
    }
}
